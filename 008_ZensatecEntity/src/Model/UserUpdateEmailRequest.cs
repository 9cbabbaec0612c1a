/*
 * Email change data in which both addresses are Required, so data-annotation validation rejects a
 * null, empty or whitespace-only value.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model
{
    public class UserUpdateEmailRequest
    {
        /// <summary>
        /// 原邮箱地址
        /// </summary>
        [Required]
        public string oldEmail { get; set; }

        /// <summary>
        /// 新邮箱地址
        /// </summary>
        [Required]
        public string newEmail { get; set; }
    }
}
