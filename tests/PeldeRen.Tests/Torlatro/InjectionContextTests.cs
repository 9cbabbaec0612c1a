/*
 * Tests the injection context. Types deriving from GeneralInjected get their [Inject] properties
 * filled from InjectionContext.Default before their own constructor body runs. Singletons are
 * shared, and unbound interfaces are refused.
 */
using System;
using Torlatro.Injection;
using Xunit;

namespace PeldeRen.Tests.Torlatro
{
    public interface IClock { }
    public class Clock : IClock { }
    public interface IUnbound { }

    public class Service : GeneralInjected
    {
        public IClock SeenInConstructor;
        public Service() { SeenInConstructor = Clock; }
        [Inject] public IClock Clock { get; set; }
    }

    public class InjectionContextTests
    {
        [Fact]
        public void FillsInjectPropertiesBeforeTheConstructorBodyAndSharesSingletons()
        {
            var context = InjectionContext.Default;
            context.Bind<IClock, Clock>(true);
            // The bound singleton is created lazily: nothing exists until it is first asked for.
            Assert.Null(context.GetObjectWithoutCreate<IClock>());

            var service = new Service();
            // A non-null value means Clock was filled before this constructor body read it.
            Assert.NotNull(service.SeenInConstructor);
            Assert.Same(context, service.InjectionContext);
            Assert.Same(service.Clock, context.GetObjectWithoutCreate<IClock>());
            Assert.Same(service.Clock, context.GetObject<Service>().Clock);
        }

        [Fact]
        public void UnboundInterfaceThrows()
        {
            // A new, empty context has no binding for IUnbound.
            Assert.Throws<InvalidOperationException>(() => new InjectionContext().GetObject<IUnbound>());
        }
    }
}
