/*
 * Carries an episode id together with a file hash and a file name.
 */
namespace Zensatec.Entity.Model
{
    public class UserAddMatchRequest
    {
        public long episodeId { get; set; }

        public string hash { get; set; }

        public string fileName { get; set; }
    }
}
