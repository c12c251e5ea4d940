// Stand-in for the Google.Apis.Customsearch.v1 package, which NuGet does not serve here: only the
// one type Main creates, with nothing in it, since Main uses no member of it.
namespace Google.Apis.Customsearch.v1.Data
{
    public class Search
    {
    }
}
