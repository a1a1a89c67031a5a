namespace Warship.Rest.Contracts.Responses.CommunityPopups
{
    /// <summary>
    /// A join-the-community popup: its localization keys, link, the level it shows from, how often, and its award.
    /// </summary>
    public class PopupResponse
    {
        public int Id { get; set; }
        public string Href { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int PlayerLevel { get; set; }
        public int ViewsLimit { get; set; }
        public PopupAwardResponse Award { get; set; }
    }
}
