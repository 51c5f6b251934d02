/*
 * Drives the answer-collection hardware: a serial port whose handlers match the SerialPort events,
 * an RF base station addressed by MAC ID and channel, and two non-generic queues of received
 * answers that are read out as IRemote_Answer. Open and close or start and stop pairs cover the
 * port, the base station, question and game answer periods, identify binding and base-station
 * binding. A settable System.Threading.Timer sits beside the keep-alive methods.
 */
using BriraTix.Core.Infrastructure;
using System.Collections;
using System.IO.Ports;
using System.Windows;

namespace BriraTix.Core.Interface
{
    public interface ISerialClass
    {
        string ConfigFile_BSChannel { get; set; }
        string ClickerType { get; set; }
        string ClickerPort { get; set; }
        bool PlayingQuestion { get; set; }

        bool Read_Port { get; set; }

        /// <summary>
        /// Getter-only, so the queue instance cannot be replaced through the interface, though its
        /// contents can; OtherRemotesQueue below is settable.
        /// </summary>
        Queue GetBufferQueue { get; }

        //RF properties
        string BS_MacID { get; set; }

        string BS_Version { get; set; }

        string BS_Channel { get; set; }

        double BS_KeepAliveTime { get; set; }

        bool ProcessInProgress { get; set; }

        bool IsRestoreRemotes { get; set; }
        string CurrentRemote { get; set; }

        Queue OtherRemotesQueue { get; set; }

        System.Threading.Timer RemoteKeepAliveTimer { get; set; }
        bool IsCOMPortOpen { get; }

        void Port_Open();
        void Port_Close();
        void Port_ClearBuffer();
        /// <summary>
        /// Matches SerialPort.DataReceived, which is raised on a secondary thread, so this handler
        /// runs off the UI thread; Queue is not thread-safe on its own, so any queue shared with
        /// other threads needs locking.
        /// </summary>
        void Port_DataReceived(object sender, SerialDataReceivedEventArgs e);
        void Port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e);
        string GetSerialPortNumber();
        /// <summary>
        /// Takes three strings, matching the three string members of IRemote_Answer.
        /// </summary>
        void AddBufferToQueue(string rem, string ans, string battery);
        void PrintValues(IEnumerable myCollection);
        void StopEnrolling();
        void Unenroll(string RemoteID);
        void RF_BS_Open();
        void RF_BS_Close();
        void PowerOffAllRemotes();
        void StartQuestionAnswerPeriod();
        void EndQuestionAnswerPeriod();
        void StartGameQuestionAnswerPeriod();
        void EndGameQuestionAnswerPeriod();
        void Remote_Set_Answer_Red_Short();
        void Remote_Set_Answer_Off();
        void Remote_SingleSetOff(string RemoteID);
        void SingleSetAnswerRed(string RemoteID);
        void StartIdentifyBinding();
        void StopIdentifyBinding();
        IRemote_Answer iremoveItemFromQueue();
        void RF_BaseStation_startBinding(string bs_macid);
        void RF_BaseStation_stopBinding(string bs_macid);
        void RF_Remote_singleSetOff(string bs_macid, string remote_macid);
        void RF_Remote_singleSetOff_1Sec(string bs_macid, string remote_macid);
        void RF_BaseStation_SetChannel(string bs_macid, string chanel);
        IRemote_Answer iremoveItemFromOtherRemotesQueue();
        void SingleSetOffOtherRemotes();
        void StartRemotesKeepAliveTimer();
        void ReActivateKeepAliveTimer(object source);
        void RemoteKeepAliveTimer_Dispose();
        void PauseQuestionAnswerPeriod();
        void StartReceivingAnswers();
    }
}
