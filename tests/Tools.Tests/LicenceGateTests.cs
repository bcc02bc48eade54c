/*
 * Checks that TheFoolProofRegistrationKey grants neither a licence nor a trial when no licence
 * service answers, both with an empty trial file and with one holding a serial.
 */
using System;
using System.IO;
using TestPage;
using Xunit;

namespace Tools.Tests
{
    public class LicenceGateTests
    {
        [Fact]
        public void WithNoServiceListeningThereIsNoLicenceAndNoTrial()
        {
            string trialFile = Path.GetTempFileName();
            try
            {
                var key = new TheFoolProofRegistrationKey { trialPath = trialFile };
                Assert.False(key.IsLicenceOK());
                Assert.True(key.IsTrial(false, true) < 0);

                // SerialKey is read from the file's first word.
                File.WriteAllText(trialFile, "12AB3456CD78 auto");
                Assert.Equal("12AB3456CD78", key.SerialKey);
                Assert.False(key.IsLicenceOK());
                Assert.True(key.IsTrial(false, true) < 0);
                // The serial check itself throws rather than returning a result.
                Assert.ThrowsAny<Exception>(() => key.Ws.checkForSerial(key.SerialKey, ""));
            }
            finally
            {
                File.Delete(trialFile);
            }
        }
    }
}
