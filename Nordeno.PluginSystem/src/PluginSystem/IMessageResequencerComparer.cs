namespace Nordeno.PluginSystem
{
	using System.Collections.Generic;


	public interface IMessageResequencerComparer<T> : IComparer<T>
	{
		/// <summary>
		/// True if the message is the first of the sequence.
		/// </summary>
		bool IsHeader(T message);

		/// <summary>
		/// True if the next message directly follows the one before it.
		/// </summary>
		bool IsFollower(T before, T next);
	}
}
