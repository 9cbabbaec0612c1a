using System;

namespace Zensatec.Entity.Model
{
    /// <summary>
    /// When registerRequired is true the client should go on to registration rather than use the
    /// token fields.
    /// </summary>
    public class LoginResponse : ResponseBase
    {
        /// <summary>
        /// 是否需要注册
        /// </summary>
        public bool registerRequired { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public int userId { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// Token数
        /// </summary>
        public int legacyTokenNumber { get; set; }
        /// <summary>
        /// 授权Token
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// Token过期时间
        /// </summary>
        public DateTime tokenExpireTime { get; set; }
        /// <summary>
        /// 用户类型
        /// </summary>
        public string userType { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string screenName { get; set; }
        /// <summary>
        /// 头像图片
        /// </summary>
        public string profileImage { get; set; }
        /// <summary>
        /// 用户权限
        /// </summary>
        public string appScope { get; set; }
        /// <summary>
        /// 开通会员配置
        /// </summary>
        public PayConfig[] payConfigs { get; set; }
        /// <summary>
        /// 会员信息
        /// </summary>
        public UserPrivileges privileges { get; set; }
        /// <summary>
        /// 用户认证码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 服务器时间戳
        /// </summary>
        public long ts { get; set; }
    }

    /// <summary>
    /// Each member holds an expiry time; null means the privilege is not held.
    /// </summary>
    public class UserPrivileges
    {
        /// <summary>
        /// 会员过期时间
        /// </summary>
        public DateTime? member { get; set; }

        /// <summary>
        /// Expiry for a separate privilege; null means the user does not have it.
        /// </summary>
        public DateTime? resmonitor { get; set; }
    }

    /// <summary>
    /// 会员订阅金额
    /// </summary>
    public class PayConfig
    {
        //这个providerId是指平台
        public string providerId { get; set; }

        public string providerName { get; set; }

        public PayConfigItem[] items { get; set; }
    }

    public class PayConfigItem
    {
        /// <summary>
        /// Parameterless constructor is needed for deserialisation alongside the convenience
        /// constructor.
        /// </summary>
        public PayConfigItem() { }

        public PayConfigItem(string id, string name, int price, string currency)
        {
            this.id = id;
            this.name = name;
            this.price = price;
            this.currency = currency;
        }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public int price { get; set; }

        /// <summary>
        /// 货币代码
        /// </summary>
        public string currency { get; set; }
    }
}
