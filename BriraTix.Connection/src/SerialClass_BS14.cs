/*
 * Talks to a radio base station over a serial port and collects the answers that handheld remotes
 * send through it. Commands are fixed 16-byte frames built as hex strings and converted by
 * HexToByte. The write wrappers send each frame, wait a set time, optionally read the reply, and
 * record a pacing deadline that the next command sleeps out. Incoming remote frames are decoded on
 * the port's DataReceived thread into Remote_Answer items, placed in BufferQueue or
 * OtherRemotesQueue, and drained by the remove methods and SingleSetOffOtherRemotes. Read_Port,
 * ProcessInProgress, IsRestoreRemotes and CurrentRemote are shared between that thread and callers
 * and decide where each frame goes. Port_Open and then RF_BS_Open must run before the other
 * commands, since those splice in BS_MacID.
 */
using Alchemy.Classes;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace BriraTix.Connection
{
    /// <summary>
    /// Holds one serial port per instance. Command methods write to it from the caller's thread
    /// while Port_DataReceived reads from it on the SerialPort event thread, so the queues and
    /// flags below are touched from both threads.
    /// </summary>
    public class SerialClass_BS14 : ISerialClass
    {
        /// <summary>
        /// Configured in Port_Open and reused when the port is reopened, so the handlers attached
        /// in the constructor stay in place after Port_Close.
        /// </summary>
        private readonly SerialPort Comport = new SerialPort();

        public Queue OutputQueue { get; set; }
        /// <summary>
        /// The synchronized wrapper makes single Enqueue and Dequeue calls thread-safe. The remove
        /// methods and the clearing loop in Port_ClearBuffer also lock SyncRoot, because each Count
        /// test and the Dequeue after it are separate calls.
        /// </summary>
        public Queue BufferQueue = Queue.Synchronized(new Queue());
        /// <summary>
        /// Filled by AddBufferToOtherRemotes with at most one entry per remote ID and drained by
        /// SingleSetOffOtherRemotes.
        /// </summary>
        public Queue OtherRemotesQueue { get; set; } = Queue.Synchronized(new Queue()); //For dump message to clear remotes in the field

        /// <summary>
        /// Assigned in the constructor only after the self-service check. It is resolved again in
        /// Port_ErrorReceived and in the keep-alive catch block.
        /// </summary>
        private ICustomLogger _customlogger;

        public string CurrentBSCommandNumber { get; set; } = string.Empty;

        /// <summary>
        /// Casts each element to Remote_Answer, so a collection holding any other type throws
        /// InvalidCastException. Output has no line breaks and joins ID and answer with no
        /// separator.
        /// </summary>
        public void PrintValues(IEnumerable myCollection)
        {
            foreach (Remote_Answer g in myCollection)
            {
                Console.Write("buffer:    {0}", g.RemoteID + g.RemoteAnswer);
            }
        }


        /// <summary>
        /// Public entry to StopEnrollBinding; RF_BS_Open calls it whenever EnrollTimerObject is
        /// set.
        /// </summary>
        public void StopEnrolling()
        {
            StopEnrollBinding();
        }

        /// <summary>
        /// Clears first so that stale port bytes and answers queued in an earlier period are not
        /// mistaken for binding frames. RF_BaseStation_startBinding then switches reading on.
        /// </summary>
        public void StartIdentifyBinding()
        {
            Port_ClearBuffer();
            RF_BaseStation_startBinding(BS_MacID);
        }

        public void StopIdentifyBinding()
        {
            RF_BaseStation_stopBinding(BS_MacID);
        }



        #region Rest APIs
        /// <summary>
        /// Sends the 3-second red command, whose 4000 ms gap holds back the next command. It then
        /// clears and enables reading, so only frames arriving after the command are queued.
        /// </summary>
        public void StartQuestionAnswerPeriod()
        {
            RF_Remote_setAnswerRed_3Seconds(BS_MacID);
            StartReceivingAnswers();
        }

        /// <summary>
        /// Sends answer-off (400 ms reply wait, 5200 ms gap) and then clears both queues. Read_Port
        /// keeps its value, so if reading was on, later frames are still queued.
        /// </summary>
        public void EndQuestionAnswerPeriod()
        {
            _customlogger.Log("Inside SerialClass_BS14 function: EndQuestionAnswerPeriod has baseStation MacId: " + BS_MacID, Category.Debug, Priority.Low);
            RF_Remote_setAnswerOff(BS_MacID);
            Port_ClearBuffer();
        }


        /// <summary>
        /// Sends the single-remote answer command with 00 after the MAC and an all-zero remote ID,
        /// then clears. Like EndQuestionAnswerPeriod, it leaves Read_Port unchanged.
        /// </summary>
        public void PauseQuestionAnswerPeriod()
        {
            RF_Remote_SinglesetAnswerPause(BS_MacID, "00000000");
            Port_ClearBuffer();
        }

        /// <summary>
        /// Same sequence as StartQuestionAnswerPeriod but with the 1-second red command, whose gap
        /// is 1000 ms.
        /// </summary>
        public void StartGameQuestionAnswerPeriod()
        {
            RF_Remote_setAnswerRed_1Second(BS_MacID);
            StartReceivingAnswers();
        }

        /// <summary>
        /// Only clears the port and the queues; unlike EndQuestionAnswerPeriod, it sends no command
        /// to the base station.
        /// </summary>
        public void EndGameQuestionAnswerPeriod()
        {
            Port_ClearBuffer();
        }

        /// <summary>
        /// Pending bytes and both queues are emptied before Read_Port is set, so frames queued from
        /// here on come from this period. Port_ClearBuffer catches its own exceptions, so a closed
        /// port does not stop Read_Port being set.
        /// </summary>
        public void StartReceivingAnswers()
        {
            try
            {
                Port_ClearBuffer();
                Read_Port = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

        /// <summary>
        /// Turns reading off before the stop command so that WriteReadCommand reads the reply
        /// itself instead of leaving it to DataReceived. The enroll timer is disposed, but the
        /// field keeps its reference.
        /// </summary>
        private void StopEnrollBinding()
        {
            Read_Port = false;
            EnrollTimerObject?.Dispose();
            try
            {
                Console.WriteLine("StopEnrollBinding:_quatetroSerial.RF_BaseStation_stopBinding");
                RF_BaseStation_stopBinding(BS_MacID);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }
        #endregion


        #region Private or Properties
        private Prism.Ioc.IContainerProvider _containerProvider { get; }
        private string clickerType;
        /// <summary>
        /// The setter ignores the assigned value and always stores "14". Until some assignment
        /// happens, the getter returns null, so Port_DataReceived compares null with "14" and takes
        /// the 8-byte frame path.
        /// </summary>
        public string ClickerType
        {
            get => clickerType;
            set => clickerType = "14";
        }
        /// <summary>
        /// Digits only: Port_Open prefixes "COM", so "7" opens COM7. GetSerialPortNumber returns a
        /// value in this form.
        /// </summary>
        public string ClickerPort { get; set; }

        /// <summary>
        /// When true, Port_DataReceived queues every full 16-byte frame, and WriteReadCommand skips
        /// reading replies and leaves them to the event handler.
        /// </summary>
        public bool Read_Port { get; set; }
        /// <summary>
        /// Set by Port_DataReceived when a 0100 frame arrives during reading outside restore mode.
        /// With Read_Port false, it makes the handler read one frame per event and keep only 0100
        /// frames, in OtherRemotesQueue.
        /// </summary>
        public bool ProcessInProgress { get; set; }
        /// <summary>
        /// While true, a 0100 frame arriving during reading is queued without stopping binding or
        /// reading.
        /// </summary>
        public bool IsRestoreRemotes { get; set; }

        /// <summary>
        /// Set and cleared by the start and stop binding commands. Port_DataReceived sends the stop
        /// command on a 0100 frame only while this is true.
        /// </summary>
        public bool IsBinding { get; set; }
        /// <summary>
        /// True during each write wrapper and during the pacing sleep; AvoidBSCommandCollision
        /// polls it before a new write.
        /// </summary>
        public bool IsBaseStationBusy { get; set; }

        /// <summary>
        /// Frames whose remote ID equals this value, ignoring case, are never put in BufferQueue.
        /// It is empty by default, which no 8-digit ID equals, and SingleSetOffOtherRemotes sets it
        /// to each remote it switches off.
        /// </summary>
        public string CurrentRemote { get; set; } = string.Empty;
        /// <summary>
        /// Disposed by StopEnrollBinding; RF_BS_Open calls StopEnrolling whenever it is non-null.
        /// </summary>
        System.Threading.Timer EnrollTimerObject;
        #region RF_API Configuratation variables
        /// <summary>
        /// Compared by exact string with the two lowercase hex digits that
        /// RF_BaseStation_GetChannel returns, so channel 11 must be written "0b". A value of "0B"
        /// never matches, and SetChannel is then sent on each open. It is spliced in as byte 14 of
        /// the SetChannel frame.
        /// </summary>
        public string ConfigFile_BSChannel { get; set; }
        /// <summary>
        /// Eight lowercase hex digits read from bytes 2 to 5 of the MAC reply and spliced into
        /// bytes 2 to 5 of every later command.
        /// </summary>
        public string BS_MacID { get; set; }
        /// <summary>
        /// Bytes 14 and 15 of the version reply, as four hex digits.
        /// </summary>
        public string BS_Version { get; set; }
        public string BS_Channel { get; set; }

        /// <summary>
        /// Keep-alive interval in milliseconds. Convert.ToInt64 rounds it to the nearest whole
        /// number, with halves going to even.
        /// </summary>
        public double BS_KeepAliveTime { get; set; }

        /// <summary>
        /// Read by the keep-alive callback: true sends the short red command, false sends
        /// answer-off.
        /// </summary>
        public bool PlayingQuestion { get; set; }
        #endregion
        #endregion

        #region serial comm methods
        public bool IsCOMPortOpen
        {
            get
            {
                return Comport.IsOpen;
            }
        }

        /// <summary>
        /// When the config value is "yes" in any letter case, the constructor returns early. No
        /// port handlers are attached, OutputQueue stays null and the logger is not resolved, so
        /// Port_DataReceived never runs.
        /// </summary>
        public SerialClass_BS14(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            var module = _containerProvider.Resolve<IQuatetroConfig>();
            string selfServiceMode = module.getConfigValue("//training_module//selfservice_mode");
            if (selfServiceMode.Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            Comport.DataReceived += new SerialDataReceivedEventHandler(Port_DataReceived);
            Comport.ErrorReceived += new SerialErrorReceivedEventHandler(Port_ErrorReceived);
            OutputQueue = new Queue();
            _customlogger = _containerProvider.Resolve<ICustomLogger>();
        }

        /// <summary>
        /// Logs only the class name, not e.SerialError, and takes no recovery step; the port stays
        /// open.
        /// </summary>
        public void Port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            _customlogger = _containerProvider.Resolve<ICustomLogger>();
            _customlogger.Log("Exception caught inside Port_ErrorReceived of type " + this.GetType().FullName, Category.Exception, Priority.High);
            
        }

        /// <summary>
        /// An open port is emptied and closed first, because SerialPort rejects a PortName change
        /// while open. Settings are 38400 baud, 8 data bits, no parity, one stop bit and no
        /// handshake, with DTR and RTS raised and 16 KB driver buffers. Open failures are logged
        /// and rethrown.
        /// </summary>
        public void Port_Open()
        {
            if (Comport.IsOpen)
            {
                Comport.DiscardInBuffer();
                Comport.DiscardOutBuffer();
                Comport.Close();
            }

            Comport.ReadBufferSize = 16384;
            Comport.WriteBufferSize = 16384;
            Comport.PortName = "COM" + ClickerPort;
            Comport.BaudRate = 38400;
            Comport.DataBits = 8;
            Comport.StopBits = StopBits.One;
            Comport.Parity = Parity.None;
            Comport.Handshake = Handshake.None;

            Comport.DtrEnable = true;
            Comport.RtsEnable = true;

            try
            {
                SerialPortFixer.Execute(Comport.PortName); // Checking for old drivers that missed fix
                Comport.Open();
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
                throw;
            }

        }

        /// <summary>
        /// Closing leaves both queues and all flags as they are.
        /// </summary>
        public void Port_Close()
        {
            Comport.Close();
        }

        /// <summary>
        /// Reads and logs whatever is pending, discards both driver buffers, then empties both
        /// queues. Exceptions are swallowed: on a closed port, the first BytesToRead call throws,
        /// so neither queue is cleared.
        /// </summary>
        public void Port_ClearBuffer()
        {
            try
            {
                Console.WriteLine("port_ClearBuffer:Comport.BytesToRead: {0}", Comport.BytesToRead);
                ReadCommandResponse();
                Comport.DiscardInBuffer();

                Console.WriteLine("port_ClearBuffer:Comport.BytesToWrite: {0}", Comport.BytesToWrite);
                Comport.DiscardOutBuffer();

                // The lock covers the whole while loop, so an Enqueue through the synchronized
                // wrapper waits until the queue is empty.
                lock (GetBufferQueue.SyncRoot)
                while (GetBufferQueue.Count > 0)
                {
                    GetBufferQueue.Dequeue();
                }

                // This loop runs without a lock, unlike the one above.
                while (OtherRemotesQueue.Count > 0)
                {
                    OtherRemotesQueue.Dequeue();
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

        /// <summary>
        /// Runs on the port's event thread. With Read_Port on, full 16-byte frames are decoded and
        /// routed. With only ProcessInProgress on, one frame per event is read and only 0100 frames
        /// are kept. With both off, nothing is read, so command replies wait for the write
        /// wrappers. Non-"14" clicker types use 8-byte frames instead.
        /// </summary>
        public void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (Read_Port)
                {
                    Console.WriteLine("Data Receving Started:{0}", DateTime.Now.TimeOfDay);
                    // Snapshot of pending bytes, refreshed after each frame so the loop continues
                    // while whole frames remain.
                    int dataLength = Comport.BytesToRead;
                    Console.WriteLine("port_DataReceived # of bytes : " + dataLength.ToString());
                    if (ClickerType == "14")
                    {
                        // Fewer than 16 bytes are left in the driver buffer until a later
                        // DataReceived event; whole frames are consumed in turn while reading
                        // stays on.
                        while (Read_Port && dataLength >= 16)
                        {
                            byte[] b = new byte[16];
                            Comport.Read(b, 0, 16);
                            Console.WriteLine("Line 280:Bytes Lost:{0}", Comport.ReceivedBytesThreshold);
                            // The command ID is bytes 0 and 1 and the remote ID is bytes 7 to 10,
                            // as lowercase hex, matching the positions used in outgoing frames.
                            // For example, a frame starting 01 00 with 12 ab 34 cd at bytes 7 to
                            // 10 gives commandID "0100" and RemoteID "12ab34cd", which is queued
                            // as "12AB34CD".
                            string commandID = Convert.ToString(b[0], 16).PadLeft(2, '0') + Convert.ToString(b[1], 16).PadLeft(2, '0');
                            string RemoteID = Convert.ToString(b[7], 16).PadLeft(2, '0') + Convert.ToString(b[8], 16).PadLeft(2, '0') + Convert.ToString(b[9], 16).PadLeft(2, '0') + Convert.ToString(b[10], 16).PadLeft(2, '0');

                            // Byte 14 is taken as the answer and byte 11 as the battery value,
                            // each as two hex digits.
                            string ans = Convert.ToString(b[14], 16).PadLeft(2, '0');
                            string bat = Convert.ToString(b[11], 16).PadLeft(2, '0');

                            Console.WriteLine("Reading before Adding RemoteId:{0}", RemoteID);
                            Console.WriteLine("Current RemoteId:{0}", CurrentRemote);
                            // A frame is queued as an answer only if its ID is neither all F nor
                            // all zero, differs from CurrentRemote, and its second byte is not
                            // 0x13. Every other frame is logged as ignored.
                            if (RemoteID.ToLower() != "ffffffff" && RemoteID.ToLower() != "00000000" && RemoteID.ToLower() != CurrentRemote.ToLower() && Convert.ToString(b[1], 16).PadLeft(2, '0') != "13")
                            {
                                Console.WriteLine("port_DataReceived:addBufferToQueue:Reading RemoteId:{0}", RemoteID);
                                AddBufferToQueue(RemoteID.ToUpper(), ans, bat);

                                // Outside restore mode, the first 0100 frame ends the reading
                                // pass. Binding is stopped if on, Read_Port goes false so this
                                // loop exits after the frame, and ProcessInProgress sends later
                                // frames down the other-remotes path.
                                if (commandID == "0100" && !IsRestoreRemotes)
                                {
                                    // The stop command runs on this event thread and blocks it for
                                    // at least its 500 ms wait. Because Read_Port is still true at
                                    // that moment, the reply is left in the driver buffer.
                                    if (IsBinding) RF_BaseStation_stopBinding(BS_MacID);
                                    Read_Port = false;
                                    ProcessInProgress = true;
                                }
                            }
                            else if (RemoteID.ToLower() != "ffffffff" && RemoteID.ToLower() != "00000000" && RemoteID.ToLower() != CurrentRemote.ToLower() && Convert.ToString(b[1], 16).PadLeft(2, '0') != "13")
                            {
                                if (IsRestoreRemotes)
                                {
                                    Console.WriteLine("port_DataReceived:IsRestoreRemotes:addBufferToQueue:Reading RemoteId:{0}", RemoteID);
                                    AddBufferToQueue(RemoteID.ToUpper(), ans, bat);

                                }
                                else
                                {
                                    Console.WriteLine("port_DataReceived:IsNOTRestoreRemotes:AddBufferToOtherRemotes:Other Data RemoteId:{0}", RemoteID);
                                    AddBufferToOtherRemotes(RemoteID.ToUpper(), ans, bat);
                                }
                            }
                            else Console.WriteLine("Message Ignored From PORT RemoteId:{0}", RemoteID);

                            Console.WriteLine("Line 322:Bytes Lost:{0}", Comport.ReceivedBytesThreshold);
                            // Dumps the 16 raw bytes as hex, without a line break.
                            for (int i = 0; i <= 15; i++)
                            {
                                Console.Write(Convert.ToString(b[i], 16).PadLeft(2, '0') + " ");
                            }
                            dataLength = Comport.BytesToRead;
                        }
                    }
                    else
                    {
                        // Reads at most one 8-byte frame per event; any further bytes wait for a
                        // later event.
                        if (dataLength >= 8)
                        {
                            byte[] b = new byte[8];
                            Comport.Read(b, 0, 8);
                            // The remote number is bytes 2 and 3 as characters and the answer is
                            // byte 5 as a character. The battery value is fixed at "01".
                            string RemoteID = ConvertRemoteNumber(b);
                            string ans = ConvertRemoteAnswer(b);
                            AddBufferToQueue(RemoteID, ans, "01"); // change to keep alive readings
                        }
                    }
                    Console.WriteLine("Data Receving Ended:{0} ", DateTime.Now.TimeOfDay);
                }
                else if (ProcessInProgress)
                {
                    // Reads at most one 16-byte frame per event. Both branches below queue a frame
                    // only when its commandID is 0100, into OtherRemotesQueue, so the ID test
                    // changes only what is logged.
                    int dataLength = Comport.BytesToRead;
                    Console.WriteLine("# of bytes : " + dataLength.ToString());
                    if (ClickerType == "14")
                    {
                        if (dataLength >= 16)
                        {
                            byte[] b = new byte[16];
                            Comport.Read(b, 0, 16);

                            string commandID = Convert.ToString(b[0], 16).PadLeft(2, '0') + Convert.ToString(b[1], 16).PadLeft(2, '0');
                            string RemoteID = Convert.ToString(b[7], 16).PadLeft(2, '0') + Convert.ToString(b[8], 16).PadLeft(2, '0') + Convert.ToString(b[9], 16).PadLeft(2, '0') + Convert.ToString(b[10], 16).PadLeft(2, '0');

                            string ans = Convert.ToString(b[14], 16).PadLeft(2, '0');
                            string bat = Convert.ToString(b[11], 16).PadLeft(2, '0');
                            if (RemoteID.ToLower() != "ffffffff" && RemoteID.ToLower() != "00000000" & RemoteID.ToLower() != CurrentRemote.ToLower())
                            {
                                Console.WriteLine(" commandID:{0}", commandID);
                                Console.WriteLine("Others RemoteId:{0}", RemoteID);
                                Console.WriteLine("Current RemoteId:{0}", CurrentRemote);
                                Console.WriteLine("BufferQueue.Count:{0}", BufferQueue.Count);

                                if (commandID == "0100")
                                {
                                    Console.WriteLine("add to AddBufferToOtherRemotes ");
                                    AddBufferToOtherRemotes(RemoteID.ToUpper(), ans, bat);
                                }

                            }
                            else
                            {
                                Console.WriteLine("Message Ignored from AddBufferToOtherRemotes RemoteId:{0}", RemoteID);
                                Console.WriteLine("Current RemoteId:{0}", CurrentRemote);
                                if (commandID == "0100")
                                {
                                    AddBufferToOtherRemotes(RemoteID.ToUpper(), ans, bat);
                                }
                            }
                        }
                        else
                        {
                            // Partial frames are left in the driver buffer until the rest of the
                            // 16-byte frame arrives with a later DataReceived event.
                            Console.WriteLine("Partial frame waiting, # of bytes : " + dataLength.ToString());
                        }
                    }
                    else
                    {
                        // The 8-byte frame is read and decoded but not stored, so it is consumed
                        // and dropped.
                        if (dataLength >= 8)
                        {

                            byte[] b = new byte[8];
                            Comport.Read(b, 0, 8);

                            string RemoteID = ConvertRemoteNumber(b);
                            string ans = ConvertRemoteAnswer(b);
                        }
                    }


                }
            }

            catch (Exception ex)
            {
                // Any exception ends this event's processing, and bytes already read into the
                // local frame are lost.
                Console.WriteLine("{0} Exception caught inside port_DataReceived.", ex);
            }
        }
        #endregion
        #region serial helper methods
        /// <summary>
        /// Queries WMI for a working Plug and Play device whose DeviceID contains VID_10C4 with PID
        /// EA60 or EA70 ([_] matches a literal underscore, [67] either digit). It then finds the
        /// Win32_SerialPort with the same caption, escaped for the WQL literal, and returns the
        /// first digit run of its DeviceID, so "COM12" gives "12". The first matching device wins.
        /// If none is found, First throws and the method returns an empty string.
        /// </summary>
        public string GetSerialPortNumber()
        {
            try
            {
                var serialPort = (from ManagementObject entity in new ManagementObjectSearcher(
                  new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND DeviceID LIKE '%VID[_]10C4&PID[_]EA[67]0%'")).Get().Cast<ManagementObject>()
                                  select (ManagementObject)new ManagementObjectSearcher(
                  new ObjectQuery("SELECT * FROM Win32_SerialPort WHERE Caption = '" + ((string)entity["Caption"] ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "'")
                ).Get().Cast<ManagementObject>().First()).First();

                // Extract the COM port number from the DeviceID property
                string comPortNumber = Regex.Match((string)serialPort["DeviceID"], @"\d+").Value;

                return comPortNumber;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught inside GetSerialPortNumber().", ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Takes bytes 2 and 3 as characters by their code values, so 0x31 0x32 gives "12".
        /// </summary>
        private string ConvertRemoteNumber(byte[] buffer)   // byte array size = 8
        {
            return Convert.ToChar(buffer[2]) + Convert.ToChar(buffer[3]).ToString();
        }

        /// <summary>
        /// Byte 5 as one character; for example, 0x41 gives "A".
        /// </summary>
        private string ConvertRemoteAnswer(byte[] buffer)   // byte array size = 8
        {
            return Convert.ToChar(buffer[5]).ToString();
        }

        /// <summary>
        /// Appends without checking for duplicates, unlike AddBufferToOtherRemotes.
        /// </summary>
        public void AddBufferToQueue(string rem, string ans, string battery)
        {
            Remote_Answer remote = new Remote_Answer();
            {
                remote.RemoteID = rem;
                remote.RemoteAnswer = ans;
                remote.RemoteBattery = battery;


            };

            BufferQueue.Enqueue(remote);
        }

        /// <summary>
        /// Dequeues under the SyncRoot lock. It returns null both when the queue is empty and when
        /// the item's ID is exactly "FFFFFFFF"; in the second case the item is still removed.
        /// </summary>
        public Remote_Answer RemoveItemFromQueue()
        {
            // Count is read before the lock, so the logged value can differ from the one tested
            // below.
            Console.WriteLine("removeItemFromQueue.BufferQueue.Count: {0}", BufferQueue.Count);
            lock (BufferQueue.SyncRoot)
            if (BufferQueue.Count > 0)
            {
                Remote_Answer _remote = (Remote_Answer)BufferQueue.Dequeue();

                Console.WriteLine("removeItemFromQueue.remote.RemoteID : {0}", _remote.RemoteID);
                if (_remote.RemoteID != "FFFFFFFF")
                {
                    return _remote;
                }
                else
                {
                    return null;
                }

            }
            else
                return null;
        }


        /// <summary>
        /// Same as RemoveItemFromQueue but cast to IRemote_Answer, which relies on the queued
        /// Remote_Answer objects implementing that interface.
        /// </summary>
        public IRemote_Answer iremoveItemFromQueue()
        {
            Console.WriteLine("iremoveItemFromQueue.BufferQueue.Count: {0}", BufferQueue.Count);
            lock (BufferQueue.SyncRoot)
            if (BufferQueue.Count > 0)
            {
                IRemote_Answer _remote = (IRemote_Answer)BufferQueue.Dequeue();
                Console.WriteLine("iremoveItemFromQueue.remote.RemoteID : {0}", _remote.RemoteID);
                if (_remote.RemoteID != "FFFFFFFF")
                {
                    return _remote;
                }
                else
                {
                    return null;
                }

            }
            else
                return null;
        }

        /// <summary>
        /// Same null rules as the other remove methods, applied to OtherRemotesQueue, but with no
        /// lock around the Count test and Dequeue. The log line reports BufferQueue's count.
        /// </summary>
        public IRemote_Answer iremoveItemFromOtherRemotesQueue()
        {
            Console.WriteLine("iremoveItemFromQueue.BufferQueue.Count: {0}", BufferQueue.Count);
            if (OtherRemotesQueue.Count > 0)
            {
                IRemote_Answer _remote = (IRemote_Answer)OtherRemotesQueue.Dequeue();
                Console.WriteLine("iremoveItemFromQueue.remote.RemoteID : {0}", _remote.RemoteID);
                if (_remote.RemoteID != "FFFFFFFF")
                {
                    return _remote;
                }
                else
                {
                    return null;
                }

            }
            else
                return null;
        }

        /// <summary>
        /// Entries are matched by exact, case-sensitive RemoteID, and callers pass uppercased IDs.
        /// A repeat keeps the first entry's answer and battery values.
        /// </summary>
        public void AddBufferToOtherRemotes(string rem, string ans, string battery)     //separate queue is created for other remote messages
        {
            Remote_Answer remote = new Remote_Answer();
            {
                remote.RemoteID = rem;
                remote.RemoteAnswer = ans;
                remote.RemoteBattery = battery;


            };
            // A remote already waiting to be switched off is queued once.
            lock (OtherRemotesQueue.SyncRoot)
            if (!OtherRemotesQueue.Cast<Remote_Answer>().Any(r => r.RemoteID == remote.RemoteID))
            {
                OtherRemotesQueue.Enqueue(remote);
            }
        }

        #endregion
        #region serial commands
        /// <summary>
        /// Opens a session: reads the MAC, resets, connects, reads the version, and sets the
        /// channel if it differs from ConfigFile_BSChannel. The reading flags are saved, forced off
        /// for the sequence, and put back only on success. After an exception, they stay off and
        /// the exception is rethrown.
        /// </summary>
        public void RF_BS_Open()
        {
            //remember original flags
            bool Auxiliary_Read_Port = Read_Port; bool Auxiliary_Process_in_Progress = ProcessInProgress;
            try
            {
                if (EnrollTimerObject != null)
                {
                    StopEnrolling();
                }

                //set fresh
                Port_ClearBuffer();
                // With both flags off, DataReceived reads nothing, so each reply stays in the
                // driver buffer for WriteReadCommand to read. With Read_Port on, WriteReadCommand
                // would return an empty array and the index reads below would throw.
                Read_Port = false; ProcessInProgress = false;

                BS_MacID = RF_BaseStation_getMacID();
                RF_BaseStation_Reset(BS_MacID);
                RF_BaseStation_connect(BS_MacID);
                BS_Version = RF_BaseStation_version(BS_MacID);

                BS_Channel = RF_BaseStation_GetChannel(BS_MacID);
                // For example, config "0b" with read-back "0b" skips the set, while "0c" against
                // "0b" sends SetChannel with "0c".
                if (BS_Channel != ConfigFile_BSChannel) RF_BaseStation_SetChannel(BS_MacID, ConfigFile_BSChannel);
            }

            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
                throw;
            }

            //return original flags
            Read_Port = Auxiliary_Read_Port; ProcessInProgress = Auxiliary_Process_in_Progress;
        }

        /// <summary>
        /// Errors are logged and swallowed; the serial port itself stays open.
        /// </summary>
        public void RF_BS_Close()
        {
            try
            {
                RF_BaseStation_Reset(BS_MacID);
                RF_BaseStation_Disconnect(BS_MacID);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

        /// <summary>
        /// Sent before BS_MacID is known, so the MAC field holds fixed bytes. The MAC comes from
        /// reply bytes 2 to 5. A reply shorter than 6 bytes, including none within 150 ms, throws
        /// IndexOutOfRangeException to the caller.
        /// </summary>
        private string RF_BaseStation_getMacID()
        {
            string writeString = "000F F000000100FFFFFFFF000000000A";
            Port_ClearBuffer();

            // Each command follows the same order: sleep out the gap left by the previous command,
            // write and wait for the reply, then set the gap before the next command.
            CheckBasestationWaitTimer();
            byte[] buffer = WriteReadCommand(writeString, 150);
            string MacID = Convert.ToString(buffer[2], 16).PadLeft(2, '0') + Convert.ToString(buffer[3], 16).PadLeft(2, '0') +
                        Convert.ToString(buffer[4], 16).PadLeft(2, '0') + Convert.ToString(buffer[5], 16).PadLeft(2, '0');
            SetBasestationWaitTimer(50);

            return MacID;
        }

        /// <summary>
        /// With spaces removed, every command string is 32 hex digits, or 16 bytes. Bytes 0 and 1
        /// hold the command ID, 2 to 5 the MAC, 6 a single byte, and 7 to 10 the remote ID
        /// (FFFFFFFF in most commands), followed by four more bytes and 0A at byte 15.
        /// </summary>
        private void RF_BaseStation_connect(string bs_macid)
        {
            string writeString = "0001 " + bs_macid + "00FFFFFFFF000000000A";
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 150);
            SetBasestationWaitTimer(50);
        }

        /// <summary>
        /// Waits 450 ms and returns bytes 14 and 15 of the reply; a shorter reply throws.
        /// </summary>
        private string RF_BaseStation_version(string bs_macid)
        {
            string writeString = "0003 " + bs_macid + "00FFFFFFFF000000000A";
            CheckBasestationWaitTimer();
            byte[] buffer = WriteReadCommand(writeString, 450);
            SetBasestationWaitTimer(50);

            return Convert.ToString(buffer[14], 16).PadLeft(2, '0') + Convert.ToString(buffer[15], 16).PadLeft(2, '0');
        }

        private void RF_BaseStation_Disconnect(string bs_macid)
        {
            string writeString = "0002 " + bs_macid + "00FFFFFFFF000000000A";
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 450);
            SetBasestationWaitTimer(50);
        }


        /// <summary>
        /// Sets IsBinding and Read_Port before writing, so frames from remotes that arrive during
        /// the 300 ms wait are queued by DataReceived. The wrapper then reads a leftover frame only
        /// if at least 16 bytes remain.
        /// </summary>
        public void RF_BaseStation_startBinding(string bs_macid)
        {
            IsBinding = true;
            string writeString = "0100 " + bs_macid + "00FFFFFFFF000000000A";
            Console.WriteLine("BS STARTBINDING CALL:" + writeString);
            Read_Port = true;
            CheckBasestationWaitTimer();
            WriteReadCommand16(writeString, 300);
            SetBasestationWaitTimer(150);


            Read_Port = true;
        }

        /// <summary>
        /// Unlike the other commands, it does not sleep out the previous gap first; it only waits
        /// on IsBaseStationBusy inside WriteReadCommand. It is also called from Port_DataReceived.
        /// </summary>
        public void RF_BaseStation_stopBinding(string bs_macid)
        {
            IsBinding = false;
            string writeString = "0011 " + bs_macid + "00FFFFFFFF000000000A";
            Console.WriteLine("BS STOPBINDING CALL:" + writeString);

            WriteReadCommand(writeString, 500);
            SetBasestationWaitTimer(50);
        }

        /// <summary>
        /// Used by both RF_BS_Open and RF_BS_Close, before connect and before disconnect.
        /// </summary>
        public void RF_BaseStation_Reset(string bs_macid)
        {
            string writeString = "0008 " + bs_macid + "00FFFFFFFF000000000A";
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 450);
            SetBasestationWaitTimer(50);
        }

        /// <summary>
        /// The channel fills byte 14, so it must be exactly two hex digits. Any other length makes
        /// HexToByte throw or lengthens the frame past 16 bytes.
        /// </summary>
        public void RF_BaseStation_SetChannel(string bs_macid, string chanel)
        {
            string writeString = "0005 " + bs_macid + "00FFFFFFFF000000" + chanel + "0A";
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 1000);
            SetBasestationWaitTimer(50);
        }

        /// <summary>
        /// Returns byte 14 of the reply as two lowercase hex digits; for example, 11 gives "0b".
        /// </summary>
        public string RF_BaseStation_GetChannel(string bs_macid)
        {
            string writeString = "0006 " + bs_macid + "00FFFFFFFF000000000A";
            CheckBasestationWaitTimer();
            byte[] buffer = WriteReadCommand(writeString, 1000);
            SetBasestationWaitTimer(50);

            return Convert.ToString(buffer[14], 16).PadLeft(2, '0');
        }

        /// <summary>
        /// If anything is queued, it sleeps out the pacing gap plus a further 3500 ms, once. It
        /// then takes remotes off the queue one at a time. Each non-null entry becomes
        /// CurrentRemote, so its further frames are not queued as answers. It gets the 1-second off
        /// command when the port is open, followed by Port_ClearBuffer, which empties both queues.
        /// </summary>
        public void SingleSetOffOtherRemotes()
        {
            if (OtherRemotesQueue.Count > 0) CheckBasestationWaitTimer();
            if (OtherRemotesQueue.Count > 0)
            {
                Console.WriteLine("SingleSetOffOtherRemotes:Waiting 3 sec: {0}", DateTime.Now);
                Thread.Sleep(3500);
            }

            while (OtherRemotesQueue.Count > 0)
            {

                Console.WriteLine("SingleSetOffOtherRemotes:StartTime: {0}", DateTime.Now);
                IRemote_Answer ra = iremoveItemFromOtherRemotesQueue();
                // Entries with ID FFFFFFFF come back as null and are skipped, and nothing is sent
                // while BS_MacID is empty.
                if (!String.IsNullOrEmpty(BS_MacID) & ra != null)
                {
                    CurrentRemote = ra.RemoteID;
                    Console.WriteLine("SingleSetOffOtherRemotes:Power off ra.RemoteID: {0}", ra.RemoteID);
                    if (IsCOMPortOpen) RF_Remote_singleSetOff_1Sec(BS_MacID, ra.RemoteID);
                    Port_ClearBuffer();
                }
                Console.WriteLine("SingleSetOffOtherRemotes:EndTime: {0}", DateTime.Now);
            }
        }

        /// <summary>
        /// Off for all remotes, followed by a 5200 ms gap before any further command.
        /// </summary>
        public void PowerOffAllRemotes()
        {
            RF_Remote_setOff(BS_MacID);
        }

        /// <summary>
        /// Unenroll and Remote_SingleSetOff both send command 0014 for one remote. They differ in
        /// byte 6 (10 versus 40), and this one does not read the reply.
        /// </summary>
        public void Unenroll(string RemoteID)
        {
            RF_Remote_singleSetOff_1Sec(BS_MacID, RemoteID);
        }

        public void Remote_SingleSetOff(string RemoteID)
        {
            RF_Remote_singleSetOff(BS_MacID, RemoteID);
        }

        public void RF_Remote_setOff(string bs_macid)
        {
            string writeString = "0400 " + bs_macid + "00FFFFFFFF000000000A";
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 500);
            SetBasestationWaitTimer(5200);
        }

        /// <summary>
        /// The remote ID must be eight hex digits to fill bytes 7 to 10. The command waits 3000 ms
        /// for the reply.
        /// </summary>
        public void RF_Remote_singleSetOff(string bs_macid, string remote_macid)
        {
            string writeString = "0014 " + bs_macid + "40" + remote_macid + "000000000A";
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 3000);
            SetBasestationWaitTimer(50);
        }

        /// <summary>
        /// Uses WriteCommand, so the reply is not read here; it stays in the driver buffer for
        /// DataReceived or the next clear.
        /// </summary>
        public void RF_Remote_singleSetOff_1Sec(string bs_macid, string remote_macid)
        {
            string writeString = "0014 " + bs_macid + "10" + remote_macid + "000000000A";


            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": RF_Remote_singleSetOff_1Sec Wait Time:" + 1000.ToString());
            CheckBasestationWaitTimer();
            WriteCommand(writeString, 1000);
            SetBasestationWaitTimer(50);
        }

        public void SingleSetAnswerRed(string RemoteID)
        {
            RF_Remote_SinglesetAnswerRed(BS_MacID, RemoteID);
        }

        /// <summary>
        /// The 300 ms sleep comes before the pacing check, so the total delay is at least 300 ms
        /// plus any remaining gap.
        /// </summary>
        public void Remote_Set_Answer_Red_Short()
        {
            Thread.Sleep(300);
            RF_Remote_setAnswerRed_1Second(BS_MacID);
        }

        public void Remote_Set_Answer_Off()
        {
            RF_Remote_setAnswerOff(BS_MacID);
        }

        /// <summary>
        /// The three 0012 commands differ only in byte 14: 01 here, 0B for the 1-second variant and
        /// 00 for off. This one waits 400 ms for the reply and then holds the next command back
        /// 4000 ms, so a following command goes out no sooner than about 4.4 s after this write.
        /// </summary>
        public void RF_Remote_setAnswerRed_3Seconds(string bs_macid)
        {
            string writeString = "0012 " + bs_macid + "00FFFFFFFF000001010A";
            Console.WriteLine("BS SET ANSWER RED 3 SEC CALL:" + writeString);
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 400);
            SetBasestationWaitTimer(4000);
        }

        public void RF_Remote_setAnswerRed_1Second(string bs_macid)
        {
            string writeString = "0012 " + bs_macid + "00FFFFFFFF0000010B0A";
            Console.WriteLine("BS SET ANSWER RED 1 SEC CALL:" + writeString);
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 500);
            SetBasestationWaitTimer(1000);
        }

        /// <summary>
        /// Differs from the pause command only in byte 6 (01 here, 00 there) and in the gap
        /// afterwards (1000 ms versus 750 ms).
        /// </summary>
        public void RF_Remote_SinglesetAnswerRed(string bs_macid, string remote_macid)
        {
            string writeString = "0013 " + bs_macid + "01" + remote_macid + "FFFF01010A";
            Console.WriteLine("BS SINGLE SET ANSWER RED:" + writeString);
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 500);
            SetBasestationWaitTimer(1000);
        }

        public void RF_Remote_SinglesetAnswerPause(string bs_macid, string remote_macid)
        {
            string writeString = "0013 " + bs_macid + "00" + remote_macid + "FFFF01010A";
            Console.WriteLine("BS SINGLE SET ANSWER RED:" + writeString);
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 500);
            SetBasestationWaitTimer(750);
        }

        /// <summary>
        /// After the 400 ms reply wait, the 5200 ms gap delays every following command, including
        /// the keep-alive ones.
        /// </summary>
        public void RF_Remote_setAnswerOff(string bs_macid)
        {
            string writeString = "0012 " + bs_macid + "00FFFFFFFF000001000A";
            Console.WriteLine("RF_Remote_setAnswerOff: BS msg:" + writeString);
            CheckBasestationWaitTimer();
            WriteReadCommand(writeString, 400);
            SetBasestationWaitTimer(5200);
        }
        #endregion
        #region Byte converter methods
        /// <summary>
        /// Two hex digits become one byte after spaces are removed, so "0001 1a" gives 00 01 1A. An
        /// odd digit count makes Substring throw ArgumentOutOfRangeException, and a non-hex pair
        /// throws FormatException.
        /// </summary>
        private byte[] HexToByte(string msg)
        {
            //remove any spaces from hex first
            msg = msg.Replace(" ", "");
            byte[] comBuffer = new byte[msg.Length / 2];
            for (int i = 0; i < msg.Length; i += 2)
                comBuffer[i / 2] = Convert.ToByte(msg.Substring(i, 2), 16);
            return comBuffer;
        }

        /// <summary>
        /// Each byte becomes two uppercase digits and a space, so {0x0a, 0xff} gives "0A FF " with
        /// a trailing space. It is used only for logging.
        /// </summary>
        private string ByteToHex(byte[] comByte)
        {
            StringBuilder builder = new StringBuilder(comByte.Length * 3);
            foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, ' '));
            return builder.ToString().ToUpper();
        }
        #endregion
        #region serial command wrappers
        /// <summary>
        /// Waits a fixed 1000 ms and returns every byte pending at that point; it neither sleeps
        /// out nor sets the pacing gap.
        /// </summary>
        public byte[] WriteCommandToBuffer(string msg)
        {
            byte[] writeBuffer = HexToByte(msg);
            AvoidBSCommandCollision();
            IsBaseStationBusy = true;
            Comport.Write(writeBuffer, 0, writeBuffer.Length);
            Thread.Sleep(1000);
            int dataLength = Comport.BytesToRead;
            byte[] readBuffer = new byte[dataLength];
            Comport.Read(readBuffer, 0, dataLength);
            IsBaseStationBusy = false;
            return readBuffer;
        }
        /// <summary>
        /// Reads exactly the bytes pending at this instant, returning an empty array if there are
        /// none. Bytes that arrive later stay for the next reader.
        /// </summary>
        public byte[] ReadCommandResponse()
        {
            int dataLength = Comport.BytesToRead;
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ":ReadCommandResponse Begin: Comport.BytesToRead {0}", dataLength);
            byte[] readBuffer = new byte[dataLength];
            Comport.Read(readBuffer, 0, dataLength);
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ":ReadCommandResponse End:" + ByteToHex(readBuffer));
            return readBuffer;
        }

        /// <summary>
        /// Always returns a 16-byte array, all zero when fewer than 16 bytes were pending. If 32 or
        /// more were pending at the start, a second frame is read into the same array, overwriting
        /// the first, and routed like a remote frame. It goes to BufferQueue only when that queue
        /// is empty, else to OtherRemotesQueue, unless its ID is all F, all zero or CurrentRemote.
        /// The second frame is what is returned.
        /// </summary>
        public byte[] ReadCommandResponse16()
        {
            byte[] readBuffer = new byte[16];

            int dataLength = Comport.BytesToRead;
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ":ReadCommandResponse16 Begin: Comport.BytesToRead {0}", dataLength);

            if (dataLength >= 16)
            {
                Comport.Read(readBuffer, 0, 16);
                Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ":ReadCommandResponse16 End:" + ByteToHex(readBuffer));

            }

            //test if remote message came
            if (dataLength >= 32)
            {
                dataLength = Comport.BytesToRead;
                Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ":ReadCommandResponse16 Begin: Comport.BytesToRead {0}", dataLength);
                Comport.Read(readBuffer, 0, 16);
                string RemoteID = Convert.ToString(readBuffer[7], 16).PadLeft(2, '0') + Convert.ToString(readBuffer[8], 16).PadLeft(2, '0') + Convert.ToString(readBuffer[9], 16).PadLeft(2, '0') + Convert.ToString(readBuffer[10], 16).PadLeft(2, '0');
                string ans = Convert.ToString(readBuffer[14], 16).PadLeft(2, '0');
                string bat = Convert.ToString(readBuffer[11], 16).PadLeft(2, '0');
                Console.WriteLine("Reading before Adding RemoteId:{0}", RemoteID);
                Console.WriteLine("Current RemoteId:{0}", CurrentRemote);

                if (GetBufferQueue.Count <= 0 && !(RemoteID.ToLower() == "ffffffff" | RemoteID.ToLower() == "00000000" | RemoteID.ToLower() == CurrentRemote.ToLower()))
                {
                    Console.WriteLine("Reading RemoteId:{0}", RemoteID);
                    AddBufferToQueue(RemoteID.ToUpper(), ans, bat);
                }
                else if (!(RemoteID.ToLower() == "ffffffff" | RemoteID.ToLower() == "00000000" | RemoteID.ToLower() == CurrentRemote.ToLower()))
                {
                    Console.WriteLine("Other Data RemoteId:{0}", RemoteID);
                    AddBufferToOtherRemotes(RemoteID.ToUpper(), ans, bat);
                }


                else Console.WriteLine("Message Ignored From PORT RemoteId:{0}", RemoteID);

                for (int i = 0; i <= 15; i++)
                {
                    Console.Write(Convert.ToString(readBuffer[i], 16).PadLeft(2, '0') + " ");
                }

            }
            return readBuffer;
        }

        /// <summary>
        /// Same sequence as WriteReadCommand, but it reads the reply with ReadCommandResponse16
        /// regardless of Read_Port.
        /// </summary>
        public byte[] WriteReadCommand16(string msg, int waittime)
        {
            byte[] writeBuffer = HexToByte(msg);
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": WriteReadCommand16:" + msg);
            AvoidBSCommandCollision();
            IsBaseStationBusy = true;
            Comport.Write(writeBuffer, 0, writeBuffer.Length);

            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": WriteReadCommand16 Wait Time:" + waittime.ToString());
            Thread.Sleep(waittime);
            byte[] readBuffer = ReadCommandResponse16();
            IsBaseStationBusy = false;
            return readBuffer;
        }

        /// <summary>
        /// IsBaseStationBusy stays true from the write through the wait and the read, so a command
        /// from another thread waits in AvoidBSCommandCollision instead of interleaving its bytes
        /// with this reply.
        /// </summary>
        public byte[] WriteReadCommand(string msg, int waittime)
        {
            byte[] writeBuffer = HexToByte(msg);
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": WriteReadCommand:" + msg);
            AvoidBSCommandCollision();
            IsBaseStationBusy = true;
            Comport.Write(writeBuffer, 0, writeBuffer.Length);

            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": WriteReadCommand Wait Time:" + waittime.ToString());
            Thread.Sleep(waittime);
            // With reading on, the reply and any remote frames are left to DataReceived, which
            // queues the remotes' frames; reading them here would drop them.
            byte[] readBuffer = Read_Port ? new byte[0] : ReadCommandResponse();
            IsBaseStationBusy = false;
            return readBuffer;
        }
        /// <summary>
        /// Returns the bytes written, not a reply; the pending byte counts before and after are
        /// only logged.
        /// </summary>
        public byte[] WriteCommand(string msg, int waittime)
        {
            byte[] writeBuffer = HexToByte(msg);
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": WriteCommand:" + msg);
            AvoidBSCommandCollision();
            IsBaseStationBusy = true;
            Console.WriteLine("Additional Bytes:{0}", Comport.BytesToRead);
            Comport.Write(writeBuffer, 0, writeBuffer.Length);
            Thread.Sleep(waittime);
            Console.WriteLine(DateTime.Now.TimeOfDay.ToString() + ": WriteCommand Wait Time:" + waittime.ToString());
            Console.WriteLine("Additional Bytes:{0}", Comport.BytesToRead);
            IsBaseStationBusy = false;
            return writeBuffer;
        }
        #endregion
        #region Command Timing Methods
        /// <summary>
        /// Polls every 250 ms while IsBaseStationBusy is true, for up to 25 rounds (6000 down to 0
        /// inclusive), about 6.25 s. After that, the caller writes anyway.
        /// </summary>
        public void AvoidBSCommandCollision()
        {
            int waittimeleft = 6000;
            if (IsBaseStationBusy)
            {
                Console.WriteLine("avoidBSCommandCollition: Collition encountered: ");
                while (IsBaseStationBusy & waittimeleft >= 0)
                {
                    Thread.Sleep(250);
                    Console.WriteLine("avoidBSCommandCollition: Collition Wait 250ms loop: ");
                    waittimeleft = waittimeleft - 250;
                }
            }
        }

        /// <summary>
        /// Earliest time the next command may go out. It starts at construction time, so the first
        /// command does not wait.
        /// </summary>
        private DateTime BasestationDelayTime = System.DateTime.Now;

        /// <summary>
        /// Sleeps out any time left before BasestationDelayTime and marks the station busy
        /// meanwhile; a deadline already past costs nothing. For example, a 5200 ms gap set 2000 ms
        /// ago sleeps about 3200 ms.
        /// </summary>
        public void CheckBasestationWaitTimer()
        {
            DateTime now = System.DateTime.Now;
            TimeSpan dur = BasestationDelayTime - now;
            Console.WriteLine("CheckBasestationWaitTimer:** DURATION ** " + BasestationDelayTime.ToString() + " - " + now.ToString() + " = " + dur.ToString());
            if (dur.TotalMilliseconds > 0)
            {
                IsBaseStationBusy = true;
                System.Threading.Thread.Sleep(dur);
                IsBaseStationBusy = false;
            }
        }

        /// <summary>
        /// Sets when the next command may be sent: now plus that many milliseconds. Each command calls
        /// this after its reply wait, so the gap adds to the wait time passed to WriteReadCommand.
        /// </summary>
        public void SetBasestationWaitTimer(int milliseconds)
        {
            DateTime now = System.DateTime.Now;
            BasestationDelayTime = now.AddMilliseconds(milliseconds);
        }
        #endregion
        #region Keep Alive Timer Methods
        /// <summary>
        /// A System.Threading.Timer used one-shot: the period of -1 disables repeats, and the
        /// callback re-arms it.
        /// </summary>
        public Timer RemoteKeepAliveTimer { get; set; }
        public void StartRemotesKeepAliveTimer()
        {
            // The first callback comes after BS_KeepAliveTime ms; for example, 30000 gives 30 s.
            // Assigning a new timer here does not dispose an earlier one.
            RemoteKeepAliveTimer = new Timer(ReActivateKeepAliveTimer, null, Convert.ToInt64(BS_KeepAliveTime), -1);
        }

        public void ReActivateKeepAliveTimer(Object source)
        {
            try
            {

                // Re-armed first, so the next tick is timed from the start of this callback, not
                // from the end of the commands below, which can take several seconds.
                RemoteKeepAliveTimer.Change(Convert.ToInt64(BS_KeepAliveTime), -1);

                // Each tick re-sends the answer state, and only while the port is open: short red
                // while a question plays, otherwise answer-off.
                if (PlayingQuestion)
                {
                    if (IsCOMPortOpen) Remote_Set_Answer_Red_Short();
                    _customlogger.Log("QUATETRO tracker -- ReActivateKeepAliveTimer.Remote_Set_Answer_Red_Short", Category.Info, Priority.Medium);
                }
                else
                {
                    if (IsCOMPortOpen) Remote_Set_Answer_Off();
                    _customlogger.Log("QUATETRO tracker --  ReActivateKeepAliveTimer.Remote_Set_Answer_Off", Category.Info, Priority.Medium);
                }
            }
            catch (Exception e)
            {
                // Resolves the logger again, then logs the exception and shows a message box.
                _customlogger = _containerProvider.Resolve<ICustomLogger>();
                _customlogger.LogException(e);
                _customlogger.LogMessageBox("Dispose Keep alive exception caught", Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// Call only after StartRemotesKeepAliveTimer; if no timer was created, the property is
        /// null and this throws NullReferenceException.
        /// </summary>
        public void RemoteKeepAliveTimer_Dispose()
        {
            RemoteKeepAliveTimer.Dispose();
        }
        #endregion
        /// <summary>
        /// Same instance as BufferQueue; Port_ClearBuffer and ReadCommandResponse16 go through this
        /// property.
        /// </summary>
        public Queue GetBufferQueue => BufferQueue;

        public delegate void bindingTimerDelegate(object source, System.Timers.ElapsedEventArgs e);    //timer delegate
    }
}
