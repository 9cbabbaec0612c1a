/*
 * Translation service choices, each with a display label. The values are explicit and skip 2, so
 * casting an arbitrary integer can produce an undefined member.
 */
using System.ComponentModel;

namespace Zensatec.Entity.Model
{
    public enum TranslateServiceType
    {
        [Description("默认")]
        Default = 0,

        [Description("Azure翻译")]
        Azure = 1,

        [Description("ChatGPT")]
        ChatGPT = 3,

        [Description("GPT-4")]
        GPT4 = 4,

        [Description("GPT-4o")]
        GPT4o = 5,

        [Description("GPT-4o Mini")]
        GPT4oMini = 6
    }
}
