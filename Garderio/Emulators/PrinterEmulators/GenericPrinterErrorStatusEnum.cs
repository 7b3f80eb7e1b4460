using System;
using System.Text;

namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// Public, so code outside this assembly sees these numbers. Every group except the printer
	/// core is padded with unused members to ten slots. Removing or inserting a member, unused ones
	/// included, shifts every later value.
	/// </summary>
	public enum GenericPrinterErrorStatusEnum
	{
		// NORMAL
		eSTATUS_IDLE = 0,			// Idle state

		// FEEDER							
		eSTATUS_FDR_GEN,			// Generic Feeder Status
		eSTATUS_FDR_MOVE_HOPPER,	// Moving card into the hopper
		eSTATUS_FDR_FEEDING,		// Feeding card into the printer
		eSTATUS_FDR_FLIPPING,		// Flipping the card
		eSTATUS_FDR_EJECTING,		// Ejecting the card
		eSTATUS_FDR_LAM_HANDOFF,	// Moving the card to or from the laminator
		eDMY_FDR_7,					// - unused -
		eDMY_FDR_8,					// - unused -
		eDMY_FDR_9,					// - unused -

		// ENCODER				
		eSTATUS_ENC_GEN,			// Generic Encoder Status
		eSTATUS_ENC_WAIT,			// Waiting for encoder
		eSTATUS_ENC_MAG,			// Mag encoding in progress
		eSTATUS_ENC_CONTACT,		// Contact Smart card encoding in progress
		eSTATUS_ENC_CONTACTLESS,	// Contactless Encoding (ISO14443 Type A,B)
		eSTATUS_ENC_PROX,			// Prox Encoding in progress
		eSTATUS_ENC_LASER,			// Laser Engraving in progress
		eDMY_ENC_7,					// - unused -
		eDMY_ENC_8,					// - unused -
		eDMY_ENC_9,					// - unused -

		// PRINTER CORE
		eSTATUS_PRT_GEN,			// Generic Printer Core Status	
		eSTATUS_PRT_QUE,			// Waiting for panel data
		eSTATUS_PRT_Y,				// Printing Yellow panel
		eSTATUS_PRT_M,				// Printing Magenta panel
		eSTATUS_PRT_C,				// Printing Cyan panel
		eSTATUS_PRT_K,				// Printing Black panel
		eSTATUS_PRT_B,				// Printing Blank panel
		eSTATUS_PRT_H,				// Printing Holo panel
		eSTATUS_PRT_O,				// Printing Overlay panel
		eSTATUS_COVER_OPENED,		// Cover is opened
		eSTATUS_RIBBON_ACCESS_OPENED, // Ribbon cover is open
		eSTATUS_CANCELLING,			// Cancelling the current operation
		eSTATUS_READY,				// Printer ready to receive job
		eSTATUS_NOT_READY,			// Printer not ready to receive job
		eSTATUS_PRINTING,			// Printing a card
		eSTATUS_PAUSED,				// Printer paused
		eSTATUS_SETUP,				// Setup menu
		eSTATUS_HELP,				// Online help being displayed
		eSTATUS_EXCEPTION,			// Last command resulted in an exception
		eSTATUS_CARD_HOLDING,		// Card is in the printer waiting for card 

		// TRANSFER SYSTEM				
		eSTATUS_TFR_GEN,			// Transfer ROller/Ribbon Generic status
		eSTATUS_TFR_QUE,			// Waiting for print core to finish
		eSTATUS_TFR_HEAT,			// Waiting for tranfer roller to get to temp
		eSTATUS_TFR_COOL,			// Waiting for transfer roller to cool
		eSTATUS_TFR_IN_PROGRESS,	// Transfer in progress
		eDMY_TFR_5,					// - unused -
		eDMY_TFR_6,					// - unused -
		eDMY_TFR_7,					// - unused -
		eDMY_TFR_8,					// - unused -
		eDMY_TFR_9,					// - unused -

		// LAMINATOR
		eSTATUS_LAM_GEN,			// Generic Laminator Status
		eSTATUS_LAM_WAIT,			// Wait for laminator
		eDMY_LAM_2,					// - unused -
		eDMY_LAM_3,					// - unused -
		eDMY_LAM_4,					// - unused -
		eDMY_LAM_5,					// - unused -
		eDMY_LAM_6,					// - unused -
		eDMY_LAM_7,					// - unused -
		eDMY_LAM_8,					// - unused -
		eDMY_LAM_9,					// - unused -

		// MAX COUNT - not to exceed above values
		eLAST_ERROR_STATUS			// Total number of error status definintions
	};
}
