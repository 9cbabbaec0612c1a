/*
 * Enumerates the numeric error codes a response can carry, and gives every member except NoError a
 * Chinese user-facing message through DescriptionAttribute. Codes are assigned explicitly and fall
 * into bands with gaps between them. General and request failures use 1 to 8, login and
 * authorization use the 10s, registration and email use the 20s, promo codes use the 40s and
 * translation uses the 60s. New codes should keep to these bands and never reuse a number.
 */
using System.ComponentModel;

namespace Zensatec.Entity.Model
{
    public enum ErrorCode
    {
        /// <summary>
        /// The only member without a Description attribute, so code that reads the attribute gets
        /// nothing for it and must handle that case.
        /// </summary>
        NoError = 0,

        [Description("服务器内部错误")]
        InternalServerError = 1,

        [Description("一个或多个参数不符合规则")]
        ParameterNotValid = 2,

        [Description("应用不存在")]
        AppNotExists = 3,

        [Description("应用不存在或应用无权限进行此操作，请尝试重新登录")]
        AppScopeFailed = 4,

        [Description("时间戳偏差过大")]
        UnixTimestampError = 5,

        [Description("Hash结果不匹配")]
        HashFailed = 6,

        [Description("无法找到指定的资源")]
        ResourceNotFound = 7,

        [Description("用户权益已过期")]
        PrivilegeOutdated = 8,

        [Description("用户名或密码错误")]
        UsernameOrPasswordWrong = 10,

        [Description("验证用户权限失败")]
        Unauthorized = 11,

        [Description("邮箱地址已关联多个账号，请使用用户名登录")]
        MultiUsersRelatedToEmail = 12,

        [Description("账号从多个IP地址登录，已超过限制，请明天再试")]
        TooManyLoginIp = 13,

        [Description("账号不存在或被禁止使用")]
        UserNotExistedOrBanned = 14,

        [Description("用户名不符合规则")]
        RegisterUserNameNotValid = 21,

        [Description("密码长度不足")]
        RegisterPasswordLength = 22,

        [Description("昵称不符合规则")]
        RegisterScreenNameNotValid = 23,

        [Description("邮箱地址格式不正确")]
        RegisterEmailNotValid = 24,

        [Description("用户名已经被注册")]
        RegisterUserNameExists = 25,

        [Description("请求过于频繁")]
        RegisterTooFrequency = 26,

        [Description("没有找到对应的邮箱地址")]
        EmailNotFound = 27,

        [Description("邮箱地址已经被注册")]
        EmailAlreadyExists = 28,

        [Description("邮箱地址不匹配")]
        EmailNotMatched = 29,

        [Description("礼品码不存在")]
        PromoCodeNotExists = 41,

        [Description("兑换活动不存在")]
        PromoCodeEventNotExists = 42,

        /// <summary>
        /// One code covers both an already used code and exhausted stock, so a caller cannot tell
        /// the two apart from the number alone.
        /// </summary>
        [Description("礼品码已被使用/库存不足")]
        PromoCodeNoRemaining = 43,

        [Description("兑换活动尚未开始")]
        PromoCodeEventNotStarted = 44,

        [Description("礼品码已过期")]
        PromoCodeEventExpired = 45,

        [Description("礼品码已使用过")]
        PromoCodeAlreadyRedeem = 46,

        [Description("翻译文本过长，请分割成小文件后再提交")]
        TranslationRequestTooLarge = 60,

        [Description("已达到本月接口调用限额")]
        TranslationReachLimit = 61, 

        [Description("ChatGPT：检测到不适当内容，请更换翻译服务")]
        ChatGptContentFilter = 62, 
    }
}
