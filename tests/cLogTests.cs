/*
 * Tests cLog's timestamped log, its plain writes to a named file and its base64 helpers. Each test
 * runs in a folder of its own under the temp path. The constructor makes that folder and Dispose
 * deletes it with its contents, since xUnit makes a new instance per test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace GalviVel.SllSetter.Tests
{
    public class cLogTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public cLogTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PrintAddsTimestampedEntriesThatReadBackWhole()
        {
            cLog.Print(dir, "first");
            cLog.Print(dir, "two\r\nlines");
            List<string> lines = cLog.ReadDecodeLines(dir + "\\data.rdb");
            Assert.Equal(2, lines.Count);
            // An entry reads back as timestamp, carriage return, text; a CRLF inside the text
            // stays in one entry.
            Assert.EndsWith("\rfirst", lines[0]);
            int cut = lines[1].IndexOf('\r');
            Assert.Equal("two\r\nlines", lines[1].Substring(cut + 1));
            DateTime stamp = DateTime.ParseExact(lines[1].Substring(0, cut), "yyyy-MM-dd HH:mm:ss", null);
            // The stamp has whole seconds in local time, so it must fall within a minute before
            // now.
            Assert.InRange((DateTime.Now - stamp).TotalMinutes, 0, 1);
        }

        [Fact]
        public void PrintRestartsTheLogPastHundredLines()
        {
            for (int i = 0; i < 101; i++)
                cLog.Print(dir, "entry " + i);
            Assert.Equal(101, File.ReadAllLines(Path.Combine(dir, "data.rdb")).Length);
            // After 101 prints the file has 101 lines, so the log restarts only once it already
            // holds more than 100; this print then leaves the only entry.
            cLog.Print(dir, "last");
            List<string> lines = cLog.ReadDecodeLines(dir + "\\data.rdb");
            Assert.Single(lines);
            Assert.EndsWith("\rlast", lines[0]);
        }

        [Fact]
        public void PrintToFileAppendsOrOverwrites()
        {
            cLog.Print(dir, "a", "rec.txt", true);
            cLog.Print(dir, "b", "rec.txt", true);
            Assert.Equal(new[] { "a", "b" }, cLog.ReadDecodeLines(dir + "\\rec.txt"));
            // ReadDecodeLine gives the first line only.
            Assert.Equal("a", cLog.ReadDecodeLine(dir, "rec.txt"));
            cLog.Print(dir, "c", "rec.txt", false);
            Assert.Equal(new[] { "c" }, cLog.ReadDecodeLines(dir + "\\rec.txt"));
        }

        [Fact]
        public void ReadingStopsAtWhatIsMissingOrNotBase64()
        {
            Assert.Empty(cLog.ReadDecodeLines(dir + "\\missing.rdb"));
            File.WriteAllLines(Path.Combine(dir, "bad.rdb"), new[] { "b25l", "dHdv", "not base64!", "Zm91cg==" });
            // Reading stops at the first line that is not base64, so the line after it is dropped.
            Assert.Equal(new[] { "one", "two" }, cLog.ReadDecodeLines(dir + "\\bad.rdb"));
            File.WriteAllText(Path.Combine(dir, "empty.txt"), "");
            // An empty file gives an empty string.
            Assert.Equal("", cLog.ReadDecodeLine(dir, "empty.txt"));
        }

        [Fact]
        public void Base64EncodesAndDecodesInTheGivenEncoding()
        {
            Assert.Equal("aOk=", cLog.EncodeBase64(Encoding.GetEncoding("iso-8859-1"), "hé"));
            Assert.Equal("hé", cLog.DecodeBase64(Encoding.Unicode, cLog.EncodeBase64(Encoding.Unicode, "hé")));
            Assert.Equal("hé", cLog.DecodeBase64("aMOp"));
            // Unlike the readers, DecodeBase64 throws on bad input.
            Assert.Throws<FormatException>(() => cLog.DecodeBase64("not base64!"));
        }
    }
}
