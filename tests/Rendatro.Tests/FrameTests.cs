/*
 * Checks RendatroFrame building and parsing, the response view of a frame, and PUE7Encoder
 * splitting received bytes into frames. It also checks the FrameError reported for each kind of
 * malformed text. A frame's text is a direction character, the address as two hex digits, each
 * field followed by a tab, two hex checksum digits and then CR LF. The checksum covers every byte
 * before it.
 */
using System.Collections.Generic;
using System.Text;
using Rendatro.Devices.PUE7;
using Rendatro.Devices.PUE7.Database;
using Rendatro.Streaming;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendatro.Tests
{
    public class FrameTests
    {
        [Fact]
        public void RequestFrameParsesBackFromItsBytes()
        {
            RendatroFrame frame = RendatroFrame.Create(FrameDirection.Request, 0x1F, "2", "10", "6");

            string text = frame.Content.AsString;
            // Address 0x1F is written as "1F", and the fields "2", "10" and "6" each end with a
            // tab. The last four characters are the checksum and the line end.
            Assert.Equal("\u00061F2\t10\t6\t", text.Substring(0, text.Length - 4));
            Assert.EndsWith(Utility.ToHex(frame.CheckSum) + "\r\n", text);

            // Parsing the binary content restores the direction, address, fields and checksum; a
            // request has no response view.
            RendatroFrame parsed = RendatroFrame.Create(frame.Content.AsBinary);
            Assert.Equal(FrameDirection.Request, parsed.Direction);
            Assert.Equal(0x1F, parsed.Address);
            Assert.Equal(new[] { "2", "10", "6" }, parsed.Fields);
            Assert.Equal(frame.CheckSum, parsed.CheckSum);
            Assert.Null(parsed.AsResponse);
        }

        [Fact]
        public void ResponseFrameGivesItsLastFieldAsState()
        {
            RendatroFrame frame = RendatroFrame.TryCreate(
                RendatroFrame.Create(FrameDirection.Response, 1, "2", "10", "6", "-1").Content.AsString);

            // A response's last field is its state: "-1" gives Value -1 and is not OK, while "0"
            // is OK.
            Assert.Equal(-1, frame.AsResponse.Value);
            Assert.False(frame.AsResponse.IsOK);
            Assert.True(RendatroFrame.Create(FrameDirection.Response, 1, "3", "1", "0").AsResponse.IsOK);
            // A database response whose state is 0 carries no Param.
            Assert.Null(new DatabaseResponse(RendatroFrame.Create(FrameDirection.Response, 1, "2", "10", "0")).Param);
        }

        [Fact]
        public void EncoderSkipsBytesBeforeAFrameAndKeepsEveryFrameOfTheBuffer()
        {
            var encoder = new PUE7Encoder();
            var received = new List<int>();
            encoder.ReceivedFrame += (frame, outOfContext) => received.Add((int)frame.Direction);
            string request = RendatroFrame.Create(FrameDirection.Request, 1, "2", "10", "6").Content.AsString;
            string response = RendatroFrame.Create(FrameDirection.Response, 1, "2", "10", "6", "0").Content.AsString;

            // Leading bytes that end in CR LF are skipped. Two frames in one buffer each raise
            // ReceivedFrame, in order.
            encoder.Receive(Encoding.UTF8.GetBytes("noise\r\n" + response));
            encoder.Receive(Encoding.UTF8.GetBytes(request + response));
            Assert.Equal(new[] { (int)FrameDirection.Response, (int)FrameDirection.Request, (int)FrameDirection.Response }, received);
        }

        [Theory]
        [InlineData("checksum", FrameError.CheckSum)]
        [InlineData("direction", FrameError.Direction)]
        [InlineData("end", FrameError.EndOfFrame)]
        [InlineData("short", FrameError.OutOfRange)]
        [InlineData("address", FrameError.DeviceAddress)]
        [InlineData("hex", FrameError.CheckSum)]
        public void BadFrameRaisesFrameException(string fault, FrameError expected)
        {
            string good = RendatroFrame.Create(FrameDirection.Request, 1, "2", "10", "6").Content.AsString;
            string bad = null;
            switch (fault)
            {
                // Changing a field without recomputing the checksum gives a checksum error.
                case "checksum": bad = good.Replace("\t6\t", "\t7\t"); break;
                // This case and the address case recompute the checksum, so only the direction or
                // the address is wrong.
                case "direction": bad = WithChecksum("\u0008" + good.Substring(1)); break;
                case "end": bad = good.TrimEnd(); break;
                // The text is too short to hold a frame, so the error is OutOfRange.
                case "short": bad = "\u000601\r\n"; break;
                case "address": bad = WithChecksum(good.Substring(0, 1) + "G1" + good.Substring(3)); break;
                // Non-hex checksum digits are also reported as a checksum error.
                case "hex": bad = good.Substring(0, good.Length - 4) + "ZZ\r\n"; break;
            }

            var ex = Assert.Throws<FrameException>(() => RendatroFrame.Create(bad));
            Assert.Equal(expected, ex.Error);
        }

        // the same text with the checksum computed again over its new bytes
        private static string WithChecksum(string frame)
        {
            // The last four characters are the old checksum and CR LF. The XOR is taken over the
            // UTF-8 bytes of the rest.
            string body = frame.Substring(0, frame.Length - 4);
            return body + Utility.ToHex(Utility.ComputeXOR(Encoding.UTF8.GetBytes(body))) + "\r\n";
        }
    }
}
