// Stand-in for FirstFloor.ModernUI.Annotations.NotifyPropertyChangedInvocatorAttribute: marks a method that raises PropertyChanged.
using System;

namespace FirstFloor.ModernUI.Annotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
