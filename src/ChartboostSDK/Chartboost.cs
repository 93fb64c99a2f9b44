/*
 * Declares the Chartboost SDK enums for status bar handling, click error kinds and level types.
 * They hold only numbered values and no behavior.
 */
namespace ChartboostSDK {
	///<summary>
	/// CBStatusBarBehavior
	/// Describes the iOS 7 Status Bar characteristics to use when the Chartboost Interstitial and
	/// More Apps views are being displayed.
	/// <summary>
	public enum CBStatusBarBehavior {
		/// <summary>
		/// The values are numbered implicitly from 0, so Ignore is 0, RespectButtons is 1 and
		/// Respect is 2. Reordering the members changes the numbers passed on.
		/// </summary>
		Ignore,
		RespectButtons,
		Respect
	};

	///<summary>
	/// CBClickError
	/// Describes the different types of errors than can cause a click to not resolve to an external resource.
	/// <summary>
	public enum CBClickError {
		/// <summary>
		/// These are also implicit, running from UriInvalid 0 to Internal 3.
		/// </summary>
		UriInvalid,                                         // Invalid URI.
		UriUnrecognized,                                    // A URI not recognized by the SDK, such as a link from an unrelated third party.
		AgeGateFailure,                                     // Age gate failed, user is under thirteen years old.
		Internal                                            // An unexpected internal error occurred.
	};

	///<summary>
	/// CBLevelType
	/// A type representing the major level system in a game for ingenius optimization.
	///
	///   Use HIGHEST_LEVEL_REACHED if you have a sequence of levels, and the user is increasing their maximum
	///   (measured in your levels) as they play the game, and buys use this as a "progress marker". (Smaller bound)
	///
	///   Use CURRENT_AREA If you have a multi-dimensional progress system e.g. Each world of your game has 9 levels,
	///   or each chart has N songs, and the user unlocks worlds/charts independently, and their progress in each
	///   dimension is the main driver of increased usage (Large bound)
	///
	///   Use CHARACTER_LEVEL if you have a role-playing-game, with a single level tracking the users progress (smaller bound)
	///
	///   Use OTHER_SEQUENTIAL if you do not fit into any of these and your events are usually increasing with gameplay (variable bound)
	///
	///   Use OTHER_NONSEQUENTIAL if you do not fit into any of these and your gameplay cannot be described sequentially (variable bound)
	///
	/// <summary>
	public enum CBLevelType {
		/// <summary>
		/// Numbering starts at 1, so CURRENT_AREA is 2 through OTHER_NONSEQUENTIAL at 5.
		/// default(CBLevelType) is 0, which matches no named member.
		/// </summary>
		HIGHEST_LEVEL_REACHED=1,
		CURRENT_AREA,
		CHARACTER_LEVEL,
		OTHER_SEQUENTIAL,
		OTHER_NONSEQUENTIAL
	};
}
