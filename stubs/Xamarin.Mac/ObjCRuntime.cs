// Stand-in for Xamarin.Mac's ObjCRuntime namespace (Selector).
namespace ObjCRuntime
{
    public class Selector
    {
        public Selector(string name) { Name = name; }

        public string Name { get; }
    }
}
