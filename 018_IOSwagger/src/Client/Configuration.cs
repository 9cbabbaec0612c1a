namespace IO.Swagger.Client
{
    /// <summary>
    /// Settings every API client reads on each request: the service address, the user agent and
    /// the signed-in user's token (null = anonymous).
    /// </summary>
    public class Configuration
    {
        public static Configuration Default { get; set; } = new GlobalConfiguration();

        public string BasePath { get; set; }

        public string UserAgent { get; set; }

        public string JwtToken { get; set; }
    }
}
