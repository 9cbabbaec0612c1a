/*
 * Empty type for OtherBangumi's catlist JSON property, so Json.NET keeps none of that object's
 * fields.
 */
namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class Catlist
    {
    }
}
