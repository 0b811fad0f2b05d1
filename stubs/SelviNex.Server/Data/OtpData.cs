namespace SelviNex.Server.Data
{
    /// <summary>Seed rows of identity: OTP.</summary>
    public class OtpData
    {
        /// <summary>The last OTP given for each phone number, kept for the verify call.</summary>
        public List<OtpRow> Codes { get; set; } = new List<OtpRow>();

        /// <summary>Every SMS taken in place of the SMS gateway.</summary>
        public List<SmsRow> Outbox { get; set; } = new List<SmsRow>();

        /// <summary>When each phone number last passed the verify call.</summary>
        public Dictionary<string, DateTime> Verified { get; set; } = new Dictionary<string, DateTime>();
    }

    public class OtpRow
    {
        public string PhoneNumber { get; set; }

        public string Otp { get; set; }

        public DateTime CreatedAt { get; set; }
    }

    public class SmsRow
    {
        public string PhoneNumber { get; set; }

        public string Text { get; set; }

        public DateTime SentAt { get; set; }
    }
}
