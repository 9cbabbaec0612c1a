/*
 * Holds two strings and an object-typed score, which can carry a value of any type, so callers
 * must check its runtime type before use.
 */
namespace PeldeRen.ClientLibrary.Provider.Fentaro
{

    public class FentaroCommentItem
    {
        private string _c;
        private string _m;
        private object _score;

        public string c { get => _c; set => _c = value; }
        public string m { get => _m; set => _m = value; }
        public object score { get => _score; set => _score = value; }
    }
    
}
