/*
 * Stand-in for Xamarin.Android's Java bindings that the app calls: Java.Lang.Object (a plain
 * managed object here, holding a string where the app puts one) and Java.Util.Locale, whose
 * default language is the device's (set by the device console).
 */
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        readonly string text;

        public Object() { }

        Object(string text) { this.text = text; }

        public static implicit operator Object(string text) => new Object(text);

        public override string ToString() => text ?? base.ToString();

        public void Dispose() { }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static Locale Default { get; set; } = new Locale { Language = "fr" };

        public string Language { get; private set; }

        public static Locale ForLanguageTag(string tag) => new Locale { Language = tag };
    }
}
