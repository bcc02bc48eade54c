using System;
using System.IO;
using Tools.ServiceReference1;

namespace TestPage
{
    /// <summary>
    /// The licence check. Every answer comes from the registration service: with no registration,
    /// no reachable service or any error, the program is neither licensed nor in trial.
    /// </summary>
    public class TheFoolProofRegistrationKey
    {
        /// <summary>The file that holds this machine's serial ("serial auto"), written by frmTrial.</summary>
        public string trialPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "beltaRio.trial");

        Service1Client ws;

        /// <summary>The registration service client, from the program's endpoint configuration.</summary>
        public Service1Client Ws
        {
            get { return ws ?? (ws = new Service1Client()); }
        }

        /// <summary>The serial saved on this machine, "" when none.</summary>
        public string SerialKey
        {
            get
            {
                try
                {
                    return File.Exists(trialPath) ? File.ReadAllText(trialPath).Trim().Split(' ')[0] : "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        // The service's record of the serial, in the order updateOrInsertClientDetails takes it:
        // serial, name, address, program name, is trial, trial last date, admin remarks, email.
        string[] Registration()
        {
            string serial = SerialKey;
            if (serial == "")
                return null;
            string[] record = Ws.checkForSerial(serial, controls.alvirex.constants.WSpassword);
            if (record == null || record.Length < 6 || record[0] != serial)
                return null;
            return record;
        }

        public bool IsLicenceOK()
        {
            try
            {
                string[] record = Registration();
                return record != null && !Convert.ToBoolean(record[4]);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Days left of the registered trial, below 0 when there is none.</summary>
        public int IsTrial(bool showErrors, bool askService)
        {
            if (!askService)
                return -1;
            try
            {
                string[] record = Registration();
                if (record == null || !Convert.ToBoolean(record[4]))
                    return -1;
                return (Convert.ToDateTime(record[5], System.Globalization.CultureInfo.InvariantCulture).Date - DateTime.Today).Days;
            }
            catch (Exception ex)
            {
                if (showErrors)
                    Tools.Core.WpfWindow.ShowCrashReport(ex.ToString(), "Error lc1");
                return -1;
            }
        }
    }
}
