using Zensatec.Entity.ServiceEntity;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Remembers the match last chosen, so later files of the same load can reuse it.
    /// </summary>
    public class MatchContext
    {
        public string LastFileName { get; private set; }

        public MatchResult LastMatch { get; private set; }

        public void Update(string fileName, MatchResult match)
        {
            LastFileName = fileName;
            LastMatch = match;
        }

        public void Clear()
        {
            LastFileName = null;
            LastMatch = null;
        }
    }
}
