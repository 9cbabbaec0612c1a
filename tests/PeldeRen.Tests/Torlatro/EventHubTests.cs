/*
 * Tests the event hub's dispatch by key. A registered handler runs when the event is invoked, its
 * results come back through the event object, and handlers that are mismatched or missing are
 * reported. The test keys are distinct from one another because registrations live on the static
 * hub.
 */
using System;
using System.Threading.Tasks;
using PeldeRen.Tests.Cache;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Xunit;

namespace PeldeRen.Tests.Torlatro
{
    // The account tests put their own handler under the re-registration key.
    [Collection(TemporaryCacheDirectory.Name)]
    public class EventHubTests
    {
        [Fact]
        public async Task InvokeReachesTheHandlerUnderTheEventKeyAndHandsBackItsResult()
        {
            EventHub.RegisterEventHandler<RegisterRequiredEvent>(RegisterRequiredEvent.IDENTITY, async e =>
            {
                // The delay shows that Invoke waits for an async handler to finish before
                // returning.
                await Task.Delay(10);
                e.Success = true;
                e.NewUserId = e.OldUserId + 1;
            });

            var registerEvent = new RegisterRequiredEvent { OldUserId = 41 };
            await registerEvent.Invoke();

            Assert.True(registerEvent.Success);
            Assert.Equal(42, registerEvent.NewUserId);
        }

        [Fact]
        public async Task WrongParameterTypeOrMissingHandlerFails()
        {
            EventHub.RegisterEventHandler<string>("Test.Typed", s => Task.CompletedTask);
            // The handler takes string, but the value is enqueued under the type argument object,
            // so the cast fails even though the value is a string.
            await Assert.ThrowsAsync<InvalidCastException>(() => EventHub.Enqueue<object>("Test.Typed", "text"));

            // With no handler and no exception given, enqueuing under an unknown key completes
            // quietly. When an exception is passed, the hub throws that very instance.
            await EventHub.Enqueue("Test.Missing", 1);
            var notFound = new EventHandlerNotFoundException();
            Assert.Same(notFound, await Assert.ThrowsAsync<EventHandlerNotFoundException>(() => EventHub.Enqueue("Test.Missing", 1, notFound)));
        }
    }
}
