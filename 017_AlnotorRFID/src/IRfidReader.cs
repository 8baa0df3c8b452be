using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Alnotor.RFID.Properties;

namespace Alnotor.RFID
{
    /// <summary>
    /// Describes methods for using with RFID reader, which let connect to reader, read or write multiple tags at a time.
    /// </summary>
    [ComVisible(false)]
	public interface IRfidReader : IDisposable
	{
        /// <summary>
        /// Gets the URI of RFID reader.
        /// </summary>
        string URI { get; }

		/// <summary>
		/// Indicatates connection to RFID reader.
		/// </summary>
		bool IsConnected { get; set; }

        /// <summary>
        /// Indicatates connection lost. 
        /// This flag sets automatically if exception with type <see cref="RfidConnectionException"/> to be thrown during communication with RFID reader.
        /// </summary>
		bool IsConnectionLost { get; set; }

        /// <summary>
        /// Get or set default transmit power.
        /// </summary>
		int TransmitPower { get; set; }

        /// <summary>
        /// Get effective transmit power for the specified antenna.
        /// </summary>
		int GetTransmitPower(int antennaId);

        /// <summary>
        /// Set effective transmit power for the specified antenna.
        /// </summary>
		void SetTransmitPower(int antennaId, int powerLevel);

        /// <summary>
        /// Connect to RFID reader.
        /// </summary>
        /// <param name="uri">URI that describe settings to open communication with RFID reader.</param>
        void Connect(string uri);

        /// <summary>
        /// Disconnect from RFID reader.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Reload current RFID reader settings.
        /// </summary>
        void Reload();

        /// <summary>
        /// Starts to search RFID tags in inventory round with settings that describes by <see cref="RfidReadCommand"/>.
        /// </summary>
        /// <param name="command">RFID read command.</param>
        /// <param name="parameters">Dictionary with settings of reader.</param>
        void StartReading(RfidReadCommand command, Dictionary<string, Object> parameters);

        /// <summary>
        /// Stops current inventory round.
        /// </summary>
        void StopReading();

        /// <summary>
        /// Writes data into tags that within the range of the RFID-reader.
        /// </summary>
        /// <param name="command">RFID write command.</param>
		void Write(RfidWriteCommand command);

        ///<summary>
        /// Sets GPO (General Purpose Output) controlled by synchronous RFID mode command.
        /// </summary>
        /// <param name="generalPurposeOutputId">ID of general purpose output.</param>
        /// <param name="isEnable">Indicates state of GPO: true - on, false - off.</param>
		void SetGPO(int generalPurposeOutputId, bool isEnable);

        /// <summary>
        /// Sets GPO (General Purpose Output) into pulse mode for the timeout period. After set GPO into inactive mode.
        /// </summary>
        /// <param name="generalPurposeOutputId">ID of general purpose output.</param>
        /// <param name="timeout">Duration of the pulse.</param>
		void PulseGPO(int generalPurposeOutputId, int timeout);

        /// <summary>
        /// Occurs when reader successful finished the reading of tag.
        /// </summary>
		event RfidSuccessEventHandler SuccessfulTagsReading;
	}
}
