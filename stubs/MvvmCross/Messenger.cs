// Stand-in for MvvmCross.Plugin.Messenger (not served here): synchronous publish/subscribe by exact message type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public enum MvxReference
    {
        Weak,
        Strong
    }

    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    // Holds the delivery action; a weak subscription ends when its token is collected.
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        internal MvxSubscriptionToken(Action<MvxMessage> deliver)
        {
            Deliver = deliver;
        }

        internal Action<MvxMessage> Deliver { get; }

        internal void SetUnsubscribe(Action unsubscribe) => _unsubscribe = unsubscribe;

        public void Dispose()
        {
            _unsubscribe?.Invoke();
            _unsubscribe = null;
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessenger : IMvxMessenger
    {
        private sealed class Subscription
        {
            public MvxSubscriptionToken Strong;
            public WeakReference<MvxSubscriptionToken> Weak;

            public MvxSubscriptionToken Token => Strong ?? (Weak.TryGetTarget(out var token) ? token : null);
        }

        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        // The tag is accepted as in MvvmCross; nothing queries it.
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken(message => deliveryAction((TMessage)message));
            var subscription = reference == MvxReference.Strong
                ? new Subscription { Strong = token }
                : new Subscription { Weak = new WeakReference<MvxSubscriptionToken>(token) };
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    _subscriptions[typeof(TMessage)] = list = new List<Subscription>();
                list.Add(subscription);
            }
            token.SetUnsubscribe(() =>
            {
                lock (_subscriptions)
                    _subscriptions[typeof(TMessage)].Remove(subscription);
            });
            return token;
        }

        // Delivers synchronously on the publishing thread to the live subscriptions of exactly TMessage.
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            List<MvxSubscriptionToken> tokens;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    return;
                list.RemoveAll(s => s.Token == null);
                tokens = list.Select(s => s.Token).Where(t => t != null).ToList();
            }
            foreach (var token in tokens)
                token.Deliver(message);
        }
    }
}
