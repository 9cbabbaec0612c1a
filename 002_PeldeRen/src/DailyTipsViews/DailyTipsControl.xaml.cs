/*
 * Shows one tip in a text block, using the text carried by the interest it is initialized with or,
 * when that text is blank, a random line from the tip list in the application resources; CanShow
 * accepts every interest.
 */
using System;
using System.Windows.Controls;
using Zensatec.Entity.ServiceEntity;
using PeldeRen.Client.Pages.Homepage;

namespace DailyTipsViews
{
    internal partial class DailyTipsControl : UserControl, IControlInitialize<DailyTipsInterest>
    {
        public DailyTipsControl()
        {
            InitializeComponent();
        }

        public bool CanShow(DailyTipsInterest interest)
        {
            return true;
        }

        public void Initialize(DailyTipsInterest interest)
        {
            TipsTextBlock.Text = string.IsNullOrWhiteSpace(interest.Text) ? GetRandomTip() : interest.Text;
        }

        private static string GetRandomTip()
        {
            // Splitting on both '\r' and '\n' and dropping empty entries keeps CRLF line breaks
            // from yielding blank tips.
            string[] tips = PeldeRen.Client.Properties.Resources.DailyTips.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return tips[new Random(Environment.TickCount).Next(0, tips.Length)];
        }
    }
}
