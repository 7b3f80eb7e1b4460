namespace Garderio.Emulators.PrinterEmulators
{
	/// <summary>
	/// Values are not ordered by severity. eERR_LVL_MINOR is 14, above eERR_LVL_CRITICAL at 5, so
	/// comparing levels by number does not rank them.
	/// </summary>
	internal enum ErrorLevel : int
	{
		eERR_LVL_NONE = 0,						// no error to report
		eERR_LVL_INFO,							// Display info to user, no error
		eERR_LVL_HEAD_RESISTANCE,				// head resistance
		eERR_LVL_LAM_MESSAGE,					// lam message
		eERR_LVL_WARNING,						// Display info to user and pause job
		eERR_LVL_CRITICAL,						// Display info to user and cancel job
		eERR_LVL_CRITICAL_NO_RESUME,			// Display info to user and cancel job (no resume option presented)
		eERR_LVL_CRITICAL_NO_CANCEL,			// Display info to user (no resume option presented) and log error
		eERR_LVL_FILM_SENSOR_CALIB,				// Film calibration
		eERR_LVL_RIBBON_NOT_INSTALLED,			// Ribbon not installed
		eERR_LVL_FILM_NOT_INSTALLED,			// Film not installed
		eERR_LVL_FATAL_RESET_ONLY,				// Fatal, and can not retry job, shuts printer down and locks UI
		eERR_LVL_CARD_REFEED,					// Card Feed Error, Refeed Requested
		eERR_LVL_INFO_PC,						// display PC message 
        eERR_LVL_MINOR,							// Call flash only if interactive, continue job
        eERR_LVL_SECURITY,                      // Failure to authenticate the Base type, 
        eERR_LVL_RESET_ONLY,					// Same behavior as eERR_LVL_FATAL_RESET_ONLY but job stays active

		/// <summary>
		/// Numbered 17, the count of levels above it. New levels go above it so it stays last.
		/// </summary>
		eLAST_ERROR_LEVEL,						// Not a real error, just count (Should be last on list)
	};
}
