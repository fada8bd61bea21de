// Stand-in for Android.Telecom: the device's telecom service. Registered phone accounts are kept;
// an incoming call binds the ConnectionService named by the account's component (a class of the
// app whose [Service(Name)] or full name matches), asks it for the connection and rings (one line);
// AcceptRingingCall and EndCall answer or reject it, as the system call screen does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.Telecom
{
    public class PhoneAccountHandle : Java.Lang.Object
    {
        public PhoneAccountHandle(ComponentName componentName, string id)
        {
            ComponentName = componentName;
            Id = id;
        }

        public ComponentName ComponentName { get; }

        public string Id { get; }

        public override bool Equals(object obj) => obj is PhoneAccountHandle other && Equals(other.ComponentName, ComponentName) && other.Id == Id;

        public override int GetHashCode() => ComponentName.GetHashCode() ^ (Id ?? "").GetHashCode();
    }

    public class PhoneAccount : Java.Lang.Object
    {
        public const int CapabilityCallProvider = 0x2;
        public const int CapabilitySelfManaged = 0x800;

        PhoneAccount(PhoneAccountHandle handle, string label, int capabilities)
        {
            AccountHandle = handle;
            Label = label;
            Capabilities = capabilities;
        }

        public PhoneAccountHandle AccountHandle { get; }

        public string Label { get; }

        public int Capabilities { get; }

        public class Builder : Java.Lang.Object
        {
            readonly PhoneAccountHandle _handle;
            readonly string _label;
            int _capabilities;

            public Builder(PhoneAccountHandle accountHandle, string label)
            {
                _handle = accountHandle;
                _label = label;
            }

            public Builder SetCapabilities(int value)
            {
                _capabilities = value;
                return this;
            }

            public PhoneAccount Build() => new PhoneAccount(_handle, _label, _capabilities);
        }
    }

    public class ConnectionRequest : Java.Lang.Object
    {
        public ConnectionRequest(PhoneAccountHandle accountHandle, Bundle extras)
        {
            AccountHandle = accountHandle;
            Extras = extras;
        }

        public PhoneAccountHandle AccountHandle { get; }

        public Bundle Extras { get; }
    }

    public enum Causes
    {
        Unknown = 0,
        Error = 1,
        Local = 2,
        Remote = 3,
        Canceled = 4,
        Missed = 5,
        Rejected = 6
    }

    public class DisconnectCause : Java.Lang.Object
    {
        public DisconnectCause(Causes code) => Code = code;

        public Causes Code { get; }
    }

    public abstract class Connection : Java.Lang.Object
    {
        public DisconnectCause DisconnectCause { get; private set; }

        public bool IsDestroyed { get; private set; }

        public virtual void OnAnswer() { }

        public virtual void OnReject() { }

        /// <summary>
        /// Only the cause is kept here, while Android also moves the connection to the disconnected
        /// state and tells Telecom the call ended.
        /// </summary>
        public void SetDisconnected(DisconnectCause disconnectCause) => DisconnectCause = disconnectCause;

        /// <summary>
        /// Only a flag is set here, while Android's Destroy also tears the connection down and
        /// removes it from Telecom.
        /// </summary>
        public void Destroy() => IsDestroyed = true;
    }

    public abstract class ConnectionService : Java.Lang.Object
    {
        public virtual Connection OnCreateIncomingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) => null;
    }

    public class TelecomManager : Java.Lang.Object
    {
        readonly Dictionary<PhoneAccountHandle, PhoneAccount> _accounts = new Dictionary<PhoneAccountHandle, PhoneAccount>();
        Connection _ringing;

        internal static TelecomManager Device { get; } = new TelecomManager();

        public void RegisterPhoneAccount(PhoneAccount account) => _accounts[account.AccountHandle] = account;

        public void UnregisterPhoneAccount(PhoneAccountHandle accountHandle) => _accounts.Remove(accountHandle);

        public PhoneAccount GetPhoneAccount(PhoneAccountHandle account) => _accounts.TryGetValue(account, out var phoneAccount) ? phoneAccount : null;

        /// <summary>Asks the account's connection service for the incoming call and rings.</summary>
        public void AddNewIncomingCall(PhoneAccountHandle phoneAccount, Bundle extras)
        {
            if (GetPhoneAccount(phoneAccount) == null)
                throw new Java.Lang.RuntimeException("Unknown phone account");

            new Handler(Looper.MainLooper).Post(() =>
            {
                var serviceType = FindService(phoneAccount.ComponentName.ClassName);
                var service = (ConnectionService)Activator.CreateInstance(serviceType);
                // One ringing call is held: a new incoming call replaces an unanswered one without
                // rejecting it, whereas Android tracks each call on its own. A fresh service
                // instance is made for each call.
                _ringing = service.OnCreateIncomingConnection(phoneAccount, new ConnectionRequest(phoneAccount, extras));
                if (_ringing != null)
                    Console.WriteLine($"[telecom] incoming call ({phoneAccount.Id})");
            });
        }

        /// <summary>The user answers the ringing call.</summary>
        public void AcceptRingingCall()
        {
            var connection = _ringing;
            _ringing = null;
            connection?.OnAnswer();
        }

        /// <summary>The user rejects the ringing call.</summary>
        public bool EndCall()
        {
            // Only a ringing call is ended, and false comes back without one, while Android's
            // EndCall also ends an active call.
            var connection = _ringing;
            _ringing = null;
            connection?.OnReject();
            return connection != null;
        }

        static Type FindService(string className) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .First(t => typeof(ConnectionService).IsAssignableFrom(t) && !t.IsAbstract
                    && (t.GetCustomAttribute<Android.App.ServiceAttribute>()?.Name == className || t.FullName == className));
    }
}
