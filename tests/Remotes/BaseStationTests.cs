using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using BaseStation;
using BriraTix.Connection;
using BriraTix.Core.Interface;
using Xunit;

namespace BriraTix.Tests.Remotes
{
    /// <summary>
    /// The base station link (SerialClass_BS14) as ConnectionModel and the remote screens drive it,
    /// against the stand-in base station on a pseudo-terminal.
    /// </summary>
    public sealed class BaseStationTests : IDisposable
    {
        // The link opens "COM" + the port number it was given (WMI finds none here); the stand-in is
        // linked under that name in the working directory.
        private readonly string _portNumber = "-" + Guid.NewGuid().ToString("N");
        private readonly RemotesContainer _remotes = new();
        private readonly SerialClass_BS14 _serial;
        private BaseStationDevice _station;

        public BaseStationTests()
        {
            _serial = (SerialClass_BS14)_remotes.Resolve<ISerialClass>();
        }

        public void Dispose()
        {
            _serial.Port_Close();
            _station?.Dispose();
            _remotes.Dispose();
        }

        /// <summary>
        /// What ConnectionModel.Connect does. The link's own Port_Open sets the line up and then
        /// fails on a pseudo-terminal, which has no DTR and RTS lines, so the same port is opened
        /// again without them.
        /// </summary>
        private void Connect(byte stationChannel, string configuredChannel)
        {
            _station = new BaseStationDevice("COM" + _portNumber, channel: stationChannel);
            _serial.ClickerPort = _portNumber;
            _serial.ClickerType = "14";
            _serial.ConfigFile_BSChannel = configuredChannel;

            Assert.IsType<IOException>(Record.Exception(_serial.Port_Open));
            var port = (SerialPort)typeof(SerialClass_BS14).GetField("Comport", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_serial);
            Assert.Equal(("COM" + _portNumber, 38400), (port.PortName, port.BaudRate));
            port.DtrEnable = port.RtsEnable = false;
            port.Open();

            _serial.RF_BS_Open();
        }

        private string Mac => Convert.ToHexString(_station.Mac);

        [Theory]
        [InlineData(0x0B, "0b", "000F 0008 0001 0003 0006 0005")]
        [InlineData(0x1A, "1a", "000F 0008 0001 0003 0006")]
        public void Connecting_reads_the_station_and_sets_the_configured_channel_where_it_differs(byte stationChannel, string channelRead, string commands)
        {
            Connect(stationChannel, "1a");

            Assert.Equal("1a2b3c4d", _serial.BS_MacID);
            Assert.Equal("5a49", _serial.BS_Version);
            Assert.Equal(channelRead, _serial.BS_Channel);
            Assert.Equal(0x1A, _station.Channel);
            Assert.Equal(commands, string.Join(" ", _station.Received.Select(frame => frame.Substring(0, 4))));
            Assert.True(_serial.IsCOMPortOpen);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void A_remote_pressed_while_binding_is_queued_and_outside_restore_it_ends_binding(bool restoreRemotes)
        {
            Connect(0x1A, "1a");
            _serial.IsRestoreRemotes = restoreRemotes;
            _serial.Port_ClearBuffer();
            _serial.RF_BaseStation_startBinding(_serial.BS_MacID);

            Assert.True(_station.Press("12AB007F", 0xA5, battery: 0x02));
            RemotesContainer.Until(() => _serial.GetBufferQueue.Count == 1);
            var remote = _serial.iremoveItemFromQueue();
            Assert.Equal(("12AB007F", "a5", "02"), (remote.RemoteID, remote.RemoteAnswer, remote.RemoteBattery));

            if (restoreRemotes)
            {
                Assert.True(_station.Press("0C0FFEE0", 0xA5));
                RemotesContainer.Until(() => _serial.GetBufferQueue.Count == 1);
                Assert.True(_station.Binding);
                Assert.True(_serial.Read_Port);
            }
            else
            {
                RemotesContainer.Until(() => !_serial.Read_Port);
                Assert.False(_station.Binding);
                Assert.True(_serial.ProcessInProgress);
                // The add screen then switches the new remote off.
                _serial.RF_Remote_singleSetOff_1Sec(_serial.BS_MacID, remote.RemoteID);
                Assert.Equal("0014" + Mac + "10" + "12AB007F" + "000000000A", _station.Received.Last());
            }
        }

        [Fact]
        public void Answers_given_in_a_question_period_are_queued_and_read_as_buttons()
        {
            Connect(0x1A, "1a");
            var codesFile = _remotes.Resolve<ICodesFile>();
            var codes = new byte[] { 0xA5, 0xB5, 0xC5, 0xD5, 0xE5, 0xF5, 0x95, 0x55 };

            _serial.StartQuestionAnswerPeriod();
            Assert.True(_station.Answering);
            var buttons = codes.Select((code, i) =>
            {
                Assert.True(_station.Press("1000000" + i, code));
                RemotesContainer.Until(() => _serial.GetBufferQueue.Count == 1);
                var answer = _serial.iremoveItemFromQueue();
                Assert.Equal("1000000" + i, answer.RemoteID);
                return codesFile.getFriendlyAnswer(answer.RemoteAnswer);
            }).ToList();

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 0 }, buttons);
        }

        /// <summary>
        /// A question as the player runs it: PlayingQuestion set with the answer period, so the remotes'
        /// keep-alive keeps them answering; once graded the period ends and the remotes stop answering.
        /// </summary>
        [Fact]
        public void A_keep_alive_during_a_question_keeps_the_remotes_answering_until_the_question_is_graded()
        {
            Connect(0x1A, "1a");
            _serial.BS_KeepAliveTime = 3600000;
            _serial.StartRemotesKeepAliveTimer();

            _serial.PlayingQuestion = true;
            _serial.StartQuestionAnswerPeriod();
            _serial.ReActivateKeepAliveTimer(null);
            Assert.True(_station.Press("12AB007F", 0xC5));
            RemotesContainer.Until(() => _serial.GetBufferQueue.Count == 1);

            _serial.EndQuestionAnswerPeriod();
            _serial.PlayingQuestion = false;
            _serial.RemoteKeepAliveTimer_Dispose();
            Assert.False(_station.Answering);
        }

        /// <summary>
        /// While the add screen handles a press (reading off, process in progress), the base station
        /// still binds; another remote's enrol frame that reaches the link in two pieces is queued to
        /// be switched off.
        /// </summary>
        [Fact]
        public void An_enrol_frame_arriving_in_two_pieces_while_a_press_is_handled_is_queued_to_be_switched_off()
        {
            Connect(0x1A, "1a");
            _serial.RF_BaseStation_startBinding(_serial.BS_MacID);
            _serial.Read_Port = false;
            _serial.ProcessInProgress = true;

            // The stand-in sends a frame whole; a USB serial link can hand it over in two reads.
            var frame = Convert.FromHexString("0100" + Mac + "00" + "0C0FFEE0" + "020000A50A");
            var terminal = (PseudoTerminal)typeof(BaseStationDevice).GetField("_terminal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_station);
            terminal.Write(frame[..8]);
            Thread.Sleep(200);
            terminal.Write(frame[8..]);

            RemotesContainer.Until(() => _serial.OtherRemotesQueue.Count == 1);
            Assert.Equal("0C0FFEE0", _serial.iremoveItemFromOtherRemotesQueue().RemoteID);
        }

        /// <summary>
        /// Answers of several remotes that reach the link in one read are all queued, not only the first.
        /// </summary>
        [Fact]
        public void Answers_of_remotes_pressed_at_the_same_moment_are_all_queued()
        {
            Connect(0x1A, "1a");
            _serial.StartQuestionAnswerPeriod();
            Assert.True(_station.Press("10000001", 0xA5));
            Assert.True(_station.Press("10000002", 0xB5));
            Assert.True(_station.Press("10000003", 0xC5));

            RemotesContainer.Until(() => _serial.GetBufferQueue.Count == 3);
            Assert.Equal(new[] { "10000001", "10000002", "10000003" }, new[] { _serial.iremoveItemFromQueue(), _serial.iremoveItemFromQueue(), _serial.iremoveItemFromQueue() }.Select(r => r.RemoteID));
        }

        [Fact]
        public void A_remote_waiting_to_be_switched_off_is_queued_once()
        {
            _serial.AddBufferToOtherRemotes("12AB007F", "a5", "02");
            _serial.AddBufferToOtherRemotes("12AB007F", "a5", "02");
            _serial.AddBufferToOtherRemotes("0C0FFEE0", "a5", "02");

            Assert.Equal(new[] { "12AB007F", "0C0FFEE0" }, _serial.OtherRemotesQueue.Cast<IRemote_Answer>().Select(r => r.RemoteID));
        }
    }
}
