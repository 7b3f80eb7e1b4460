using System;

namespace Garderio.Emulators.PrinterEmulators
{
	internal enum ECardModuleType : uint
	{
		//
		// No Encoder module installed
		//
		eBAY_NONE = 0,
		//
		// TagIt proximity encoder module 
		//
		eBAY_PROX,
		//
		// MiFare encoder module 
		//
		eBAY_MIFARE,
		//
		// iCLASS encoder module 
		//
		eBAY_ICLASS,
		//
		// Contact smartcard encoder module 
		//
		eBAY_SMART,
		//
		// ISO14443 Type A,B smartcard encoder module 
		//
		eBAY_CONTACTLESS,
		//
		// Composite contactless ISO 14443 Type A,B, Mifare, iCLASS @ 13.56Mhz
		//
		eBAY_COMPOSITE_CT_1356,
		//
		// Composite contactless TagIt @ 125Khz
		//
		eBAY_COMPOSITE_CT_125,
		//
		// These values are used for DB connection to encoders only
		//
		eBAY_0,
		eBAY_1,
		eBAY_2
	};
}
