/*
 * Carries the settings object a manager has just loaded or saved; handlers get the same instance
 * the manager holds, not a copy.
 */
using System;

namespace Zensatec.Configuration
{
    public class ConfigurationRefreshedEventArgs<T> : EventArgs where T : ConfigurationBase
    {
        public T RefreshedConfiguration;

        public ConfigurationRefreshedEventArgs(T newConfig)
        {
            RefreshedConfiguration = newConfig;
        }
    }
}
