/*
 * Defines two exception types used during synchronization. SyncWarning can also carry the URI of
 * the source that raised it and exposes it read-only. SyncException offers only a message
 * constructor and a message-plus-inner constructor.
 */
using System;

namespace Alnotor.ZalvaVik
{
	public class SyncWarning : Exception
	{
		private string _sourceUri = null;
		public string SourceUri
		{
			get { return _sourceUri; }
		}

		public SyncWarning()
		{
		}
		public SyncWarning(string message)
			: base(message)
		{
		}
		public SyncWarning(string message, Exception inner)
			: base(message, inner)
		{
		}
		public SyncWarning(string message, Exception inner, string SourceUri) : base(message, inner)
		{
			_sourceUri = SourceUri;
		}
    }

    public class SyncException : Exception
    {
        public SyncException(string message)
            : base(message)
        { }

        public SyncException(string message, Exception exc)
            : base(message, exc)
        { }
    }
}
