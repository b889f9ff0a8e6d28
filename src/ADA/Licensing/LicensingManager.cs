/*
 * Decides when it is constructed whether the application runs in full or evaluation mode. The
 * constructor reads a stored license key, full name and company from the shared settings and
 * passes them to ValidateLicense. ValidateLicense checks the key against the embedded license
 * parameters, then compares a name-and-company checksum carried in the key's product info. A valid
 * license sets the shared ProMode flag and clears EvalMode; otherwise EvalMode is set and ProMode
 * cleared.
 */
namespace ADA.Licensing
{
    using System;
    using System.Runtime.CompilerServices;

    public class LicensingManager
    {
        public Infralution.Licensing.EncryptedLicense License;
        /// <summary>
        /// Set by the constructor when CheckLicense returns false.
        /// </summary>
        public bool Expired = false;
        

        public int DaysInUse
        {
            get
            {
                return this.Monitor.DaysInUse;
            }
        }
        
        /// <summary>
        /// Key and signature data passed unchanged to ValidateLicenseKey on every key check.
        /// </summary>
        private string LICENSE_PARAMETERS = "<LicenseParameters><RSAKeyValue><Modulus>0Kje9XfKPou0m/93swkv/pT6k4uT1MIKf29MPdzKKccuHGb9GA9Sz09ICpLdYofAv0cko4wqRB/bNYJ3uZ7qbhPHSBOvF8w06GN2jHNR8f4y7NLy24ik7K4sxUBOKw3C5jIBREfh0Z/pzcV7l5Km/Vgb+2CbB5shES5ACfQXI4s=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>" + 
        "<DesignSignature>di/i0F2Qbx6m2r+yqfbyGCHoDjze9WkXMPNRJXLHeS7TcZq8/Jj/plDNoOccC/73IbI5IYkRjBam6Ajr0vXwnuRX82Zc4Mkd3IZB7TwU4V88Jg2Vx0bML7SnbFJV5jnmXVEXY0gHm8rQObn64+1qWcAukdpXA9N7JUgORsJ0pT0=</DesignSignature>" + 
        "<RuntimeSignature>MrPfQeBqi7mP2oELldA1gX1FXMY9Sztww6QTWVhABTbxQiq9fb6yRAC9mvCdLnFc3JbwLb+WGHspc8X5byrHJkyKotE8dL//8s+YvaY6m4DSQztgp4rUYJHQaXCPkExHyLV3EEdj5eiobuUk2pABWQcfFgnJvY9qsPt1IkvpRD4=</RuntimeSignature></LicenseParameters>";

        private Infralution.Licensing.EncryptedLicenseProvider LicenseProvider = new Infralution.Licensing.EncryptedLicenseProvider();
        /// <summary>
        /// Tracks evaluation usage; DaysInUse and the Invalid check in CheckLicense both read from
        /// it.
        /// </summary>
        private Infralution.Licensing.EvaluationMonitor Monitor = new Infralution.Licensing.EvaluationMonitor("ADA Demo");

        public LicensingManager()
        {
            
            if (!CheckLicense())
            {
                this.Expired = true;
            }

            
        }

        private bool CheckLicense()
        {
            // Setting values go to ValidateLicense as returned; a key that fails validation leads
            // to the evaluation branch.
            string key = ADAShared.Statics.DataGlobal.GetSetting("ADA", "LicenseKey");
            string fullname = ADAShared.Statics.DataGlobal.GetSetting("ADA", "LicenseFullName");
            string company = ADAShared.Statics.DataGlobal.GetSetting("ADA", "LicenseCompany");

            if (ValidateLicense(key, fullname, company))
            {
                ADAShared.Statics.ProMode = true;
                ADAShared.Statics.EvalMode = false;
            }
            else
            {

                ADAShared.Statics.ProMode = (this.Monitor.DaysInUse) < ADAShared.Statics.CyvatoDemoDays;
                if (this.Monitor.Invalid == true)
                {
                    ADAShared.Statics.EvalMode = true;
                    ADAShared.Statics.ProMode = false;
                }
                else
                {
                    ADAShared.Statics.EvalMode = true;
                    ADAShared.Statics.ProMode = false;
                }

                
            }
            return true;
        }

        

        private bool ValidLicense(Infralution.Licensing.EncryptedLicense license, string licensedTo)
        {
            if (license.ProductInfo.Length < 2)
            {
                return false;
            }
            string checksum = license.ProductInfo.Substring(1);
            return (checksum == Infralution.Licensing.EncryptedLicense.Checksum(licensedTo));
        }

        public bool ValidateLicense(string key, string fullname, string company)
        {
            // test key
            Infralution.Licensing.EncryptedLicense license = this.LicenseProvider.ValidateLicenseKey(LICENSE_PARAMETERS, key);
            // A key the provider rejects yields null, which ends validation before product info is
            // read.
            if (license == null) return false;

            // Both flags start true, so a key whose product info has no C segment passes the name
            // check.
            bool valid1 = true;
            bool valid2 = true;

            // Product info holds '$'-separated segments tagged by their first letter. For example,
            // "Cabc$Dxyz" gives "Cabc" and "Dxyz", and "abc" must then equal the checksum of
            // fullname, '|', company. If several C segments appear, the last one decides.
            string[] splits = license.ProductInfo.Split(new char[] { '$' });
            for(int i = 0; i < splits.Length; i ++)
            {
                if (splits[i].StartsWith("C"))
                {
                    valid1 = splits[i].Substring(1) == Infralution.Licensing.EncryptedLicense.Checksum(fullname + "|" + company);
                }
                else if (splits[i].StartsWith("D"))
                {
                    valid2 = true;
                }
            }

            if ((valid1) && (valid2))
            {
                return true;
            }
            return false;
        }
    }
}
