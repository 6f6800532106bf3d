using System;

/// <summary>
/// Raised when a save game cannot be written or loaded. The message is shown to the player.
/// </summary>
public class SaveGameException : Exception {

	public SaveGameException(string message) : base(message) {
	}
}
