/*
 * Contravariant contract: test whether an InterestItem can be shown, and initialize from one.
 */
using System.Windows.Controls;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Client.Pages.Homepage
{
    public interface IControlInitialize<in T> where T:InterestItem
    {
        bool CanShow(T interest);
        void Initialize(T interest);
    }
}
