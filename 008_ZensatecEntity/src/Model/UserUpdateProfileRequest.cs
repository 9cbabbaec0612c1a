/*
 * Profile update data with a required screen name of at most 50 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model
{
    public class UserUpdateProfileRequest
    {
        /// <summary>
        /// 昵称
        /// </summary>
        [Required]
        [StringLength(50)]
        public string screenName { get; set; }
    }
}
