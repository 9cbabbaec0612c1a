/*
 * Password change data for data-annotation validation, under which each password must be present
 * and 5 to 20 characters long. For example, a 4-character or 21-character value fails.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model
{
    public class UserUpdatePasswordRequest
    {
        /// <summary>
        /// 当前密码
        /// </summary>
        [Required]
        [StringLength(20, MinimumLength = 5)]
        public string oldPassword { get; set; }

        /// <summary>
        /// 修改后的密码
        /// </summary>
        [Required]
        [StringLength(20, MinimumLength = 5)]
        public string newPassword { get; set; }
    }
}
