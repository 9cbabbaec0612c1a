using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
    }
}
