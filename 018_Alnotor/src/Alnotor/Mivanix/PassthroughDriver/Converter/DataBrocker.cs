/*
 * Hands one data row at a time from a producer (SetDataLine) to a consumer (GetDataLine) through a
 * single static slot guarded by two manual-reset events. processingTrigger means the slot is free
 * and dataTrigger means a row is waiting. The producer waits for a free slot, stores the row and
 * flips the events. After reading, the consumer's finally block clears dataTrigger and frees the
 * slot again. Abort raises a flag and sets both events so blocked callers wake up, and Reset
 * restores the starting state. Each wait gives up after WaitOneTimeout milliseconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Alnotor.Common;

namespace Alnotor.Mivanix.PassthroughDriver.Converter
{

    public static class DataBrocker
    {
        public static void SetDataLine(IList line)
        {
            // While aborted, the producer gets an exception, whereas GetDataLine returns null.
            if (abortflag)
            {
                Log.Write("DATABROCKER:Abort state; throwing exception");
                	        throw new System.InvalidOperationException("В состоянии прерывания");
            }
            try
            {
                Log.Write("DATABROCKER:SetDataLine");
                // On timeout ProcessWaitTimeout throws, the catch below logs it, and the row is
                // dropped without touching buffer.
                ProcessWaitTimeout(processingTrigger.WaitOne(WaitOneTimeout), "SetDataLine");
                buffer = line;
                // Говорим "Данные можно читать"
                processingTrigger.Reset();
                dataTrigger.Set();
            }
            catch (System.Exception ex)
            {
                Log.Write("Error in DataBrocker.SetDataLine");
                Log.Write(ex);
            }
            finally
            {
                Log.Write("DATABROCKER:Exit SetDataLine");
            }
        }

        public static void SetWaitTimeout(int timeout)
        {
            WaitOneTimeout = timeout;
        }

        public static IList GetDataLine()
        {
            if (abortflag)
            {
                return null;
            }

            try
            {
                Log.Write("DATABROCKER:GetDataLine");

                // A timeout throws and returns null, but the finally block still frees the slot,
                // so a waiting producer can go on.
                ProcessWaitTimeout(dataTrigger.WaitOne(WaitOneTimeout), "GETDATALINE");
                // An Abort that arrives during the wait also sets dataTrigger, so the flag is
                // checked again here.
                return abortflag ? null : buffer;
            }
            catch (System.Exception ex)
            {
                Log.Write("Error in DataBrocker.getDataLine");
                Log.Write(ex);
                return null;
            }
            finally
            {
                // Говорим "Данные можно писать"
                dataTrigger.Reset();
                processingTrigger.Set();
                Log.Write("DATABROCKER:Exit GetDataLine");
            }
        }

        private static void ProcessWaitTimeout(bool ok, string message="")
        {
            if (ok)
            {
                return;

            }
            throw new System.Exception("error in DataBrocker " + message);
        }

        public static void Abort()
        {
            abortflag = true;
            dataTrigger.Set();
            processingTrigger.Set();
        }

        /// <summary>
        /// The slot is left free and no data is pending, which is the same as the initial event
        /// states.
        /// </summary>
        public static void Reset()
        {
            dataTrigger.Reset();
            processingTrigger.Set();
            abortflag = false;
        }

        public static bool Aborted { get { return abortflag; } }

        private static bool abortflag;
        private static IList buffer;


        private static readonly ManualResetEvent dataTrigger = new ManualResetEvent(false);
        private static readonly ManualResetEvent processingTrigger = new ManualResetEvent(true);
        private static readonly ManualResetEvent dataEndMRE = new ManualResetEvent(false);
        private static object qSyncRoot;
        /// <summary>
        /// Milliseconds, 30 seconds by default. Both waits use it, and SetWaitTimeout changes it
        /// for later calls.
        /// </summary>
        private static int WaitOneTimeout=30 * 1000;
    }

}
