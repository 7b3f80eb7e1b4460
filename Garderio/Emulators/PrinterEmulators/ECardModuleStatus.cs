namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// Values are positional from 0, so inserting a state renumbers every one after it.
	/// </summary>
	internal enum ECardModuleStatus : uint
	{
		//
		// No Encoder module installed
		//
		eENC_NO_ENCODER = 0,
		//
		// Idle state, no card present 
		//
		eENC_IDLE,
		//
		// Card Present in unknown projection or other
		//
		eENC_CARD_PRESENT,
		//
		// Feeding card into the encoder module 
		//
		eENC_FEEDING,
		//
		// Loading card in encoding position 
		//
		eENC_LOADING,
		//
		// Encoding card in progress 
		//
		eENC_WRITING,
		//
		// Reading card in progress 
		//
		eENC_READING,
		//
		// Ejecting card from encoding position 
		//
		eENC_EJECTING,
		//
		// Feed to module position module error 
		//
		eENC_ERR_FEEDING,
		//
		// Loading card in encoding position error 
		//
		eENC_ERR_LOADING,
		//
		// Encoding card in progress error 
		//
		eENC_ERR_WRITING,
		//
		// Reading card in progress error 
		//
		eENC_ERR_READING,
		//
		// Ejecting card from encoding position error 
		//
		eENC_ERR_EJECTING,
		/// <summary>
		/// Numbered 13, the count of states above it. New states go above it so it stays a count
		/// rather than a real status.
		/// </summary>
		eENC_LAST_ENTRY
	};
}
