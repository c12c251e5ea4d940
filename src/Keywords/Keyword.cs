namespace Keywords
{
    /// <summary>
    /// One collected suggestion: its text, the seed that first produced it, the rank each site
    /// gave it (0 where the site did not return it) and the score GetScore stores.
    /// </summary>
    public class Keyword
    {
        public string KeywordName { get; set; }
        public string SeedKeyword { get; set; }
        public int AmazonRank { get; set; }
        public int AmazonRankUK { get; set; }
        public int AmazonRankUS { get; set; }
        public int AmazonRankAU { get; set; }
        public int AmazonRankIN { get; set; }
        public int EbayRankUS { get; set; }
        public int EbayRankUK { get; set; }
        public int EbayRankAU { get; set; }
        public int EbayRankIN { get; set; }
        public int BingRankUS { get; set; }
        public int BingRankAU { get; set; }
        public int BingRankIN { get; set; }
        public int GoogleRankUS { get; set; }
        public int GoogleRankUK { get; set; }
        public int GoogleRankAU { get; set; }
        public int GoogleRankIN { get; set; }
        public int WalmartRank { get; set; }
        public int Score { get; set; }
    }

    /// <summary>
    /// The sixteen suggestion sources; their names are the header text and the Sort keys.
    /// </summary>
    public enum WebSites
    {
        AmazonUK,
        AmazonUS,
        AmazonAU,
        AmazonIN,
        EbayUS,
        EbayUK,
        EbayAU,
        EbayIN,
        BingUS,
        BingAU,
        BingIN,
        GoogleUS,
        GoogleUK,
        GoogleAU,
        GoogleIN,
        Walmart
    }

    /// <summary>
    /// File kinds of the export window; the page passes these numbers to ExportCSV.
    /// </summary>
    public enum ExportType
    {
        Csv = 1,
        Text = 2,
        Html = 3
    }
}
