namespace Torlatro.Injection
{
    /// <summary>
    /// Base of the services and commands: fills its [Inject] properties before the derived constructor runs.
    /// </summary>
    public abstract class GeneralInjected : IInjectable
    {
        protected GeneralInjected()
        {
            this.Inject();
        }

        public InjectionContext InjectionContext { get; set; }
    }
}
