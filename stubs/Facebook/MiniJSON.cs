// Stand-in for Facebook.MiniJSON (Facebook SDK's small JSON helper): the game only names the namespace (a `using`),
// so it holds the helper's class and nothing more.
namespace Facebook.MiniJSON
{
    public static class Json
    {
    }
}
