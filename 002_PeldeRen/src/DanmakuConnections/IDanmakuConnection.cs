/*
 * Defines a disposable connection driven by Connect and Disconnect, with one event for arriving
 * items and a StateChanged event that carries ProviderErrorEventArgs.
 */
namespace DanmakuConnections
{
    using DanmakuEvents;
    using ProviderEvents;
    using System;

    internal interface IDanmakuConnection : IDisposable
    {
        event EventHandler<DanmakuItemEventArgs> MessageArrived;
        void Connect();
        event EventHandler<ProviderErrorEventArgs> StateChanged;
        void Disconnect();
    }
}
