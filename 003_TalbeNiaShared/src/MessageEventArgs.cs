using System;

namespace TalbeNia.Shared
{
	/// <summary>
	/// Event payload carrying one string, set only by the constructor; null is stored as given.
	/// </summary>
	public class MessageEventArgs : EventArgs
	{
		string _message;

		public MessageEventArgs(string message)
		{
			this._message = message;
		}

		public string Message
		{
			get
			{
				return _message;
			}
		}
	}
}
