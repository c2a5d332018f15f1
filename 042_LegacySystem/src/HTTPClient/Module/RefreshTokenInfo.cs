namespace HTTPClient.Module
{
    /// <summary>
    /// The upload token of a content-server upload address (its token, policy and date query values).
    /// </summary>
    public class RefreshTokenInfo
    {
        public string token;
        public string policy;
        public string date;
    }
}
