using System;

namespace Alnotor.RFID
{
    /// <summary>
    /// Tags that came from the reader device.
    /// </summary>
    public class RfidReadEventArgs : EventArgs
    {
        public RfidReadEventArgs(RfidTag[] tags)
        {
            Tags = tags ?? new RfidTag[0];
        }

        public RfidTag[] Tags { get; private set; }
    }

    /// <summary>
    /// Tags whose data changed on the reader device.
    /// </summary>
    public class RfidTagChangedEventArgs : EventArgs
    {
        public RfidTagChangedEventArgs(RfidTag[] tags)
        {
            Tags = tags ?? new RfidTag[0];
        }

        public RfidTag[] Tags { get; private set; }
    }

    /// <summary>
    /// The reader device that an RfidReader drives.
    /// </summary>
    public interface IRfidReaderDevice
    {
        void SetTransmitPower(int power);

        RfidReaderCapabilities GetCapabilities();

        /// <summary>Starts an inventory; tags come through TagRead with the banks asked for.</summary>
        void LookupTagsBegin(int maxTags, int accessPassword, bool includeUserBank, bool includeTidBank, bool includeEpcBank, int timeout, int session);

        /// <summary>Starts an inventory reading the user and TID banks only up to the lengths given (in words).</summary>
        void LookupTagsBegin(int maxTags, int accessPassword, bool includeUserBank, bool includeTidBank, bool includeEpcBank, int timeout, int session, uint userBankLength, uint tidBankLength);

        void LookupTagsEnd();

        /// <summary>Runs an access spec on the tags that pass its prefilters; returns them with the banks read.</summary>
        RfidTag[] Execute(LLRP.Command command);

        void Disconnect();

        event EventHandler<RfidReadEventArgs> TagRead;

        event EventHandler<RfidTagChangedEventArgs> TagChanged;
    }
}
