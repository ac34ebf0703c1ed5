using Newtonsoft.Json;

namespace JsonParser1.Models
{
    /// <summary>
    /// The reply to an account info request.
    /// </summary>
    public class NeverBounceAccountTopItem
    {
        [JsonProperty("status")]
        public string NeverBounceAccountStatus { get; set; }

        /// <summary>
        /// A reply without "credits_info", as a failed login's, reads as zero credits.
        /// </summary>
        [JsonProperty("credits_info")]
        public NeverBounceAccountCreditsInfoItem NeverBounceAccountCreditsInfo { get; set; } = new NeverBounceAccountCreditsInfoItem();

        public override string ToString()
        {
            return NeverBounceAccountStatus + "#" + NeverBounceAccountCreditsInfo.ToString();
        }
    }

    public class NeverBounceAccountCreditsInfoItem
    {
        [JsonProperty("paid_credits_remaining")]
        public int NeverBounceAccountPaidCreditsRemaining { get; set; }

        [JsonProperty("free_credits_remaining")]
        public int NeverBounceAccountFreeCreditsRemaining { get; set; }

        public override string ToString()
        {
            return NeverBounceAccountPaidCreditsRemaining + "#" + NeverBounceAccountFreeCreditsRemaining;
        }
    }
}
