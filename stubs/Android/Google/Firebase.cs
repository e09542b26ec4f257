// Stand-in for the Android host API: Google Play services tasks and Firebase messaging; with no Google Play services on this host, a Firebase call fails as it does on a device without them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    // The outcome of a Google Play services call: a result or an exception.
    [Register("com/google/android/gms/tasks/Task", DoNotGenerateAcw = true)]
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }

        public abstract bool IsSuccessful { get; }

        public abstract Java.Lang.Object Result { get; }

        public abstract Java.Lang.Exception Exception { get; }

        internal static Task FromException(Java.Lang.Exception exception) => new DoneTask(null, exception);

        internal static Task FromResult(Java.Lang.Object result) => new DoneTask(result, null);

        sealed class DoneTask : Task
        {
            readonly Java.Lang.Object _result;
            readonly Java.Lang.Exception _exception;

            internal DoneTask(Java.Lang.Object result, Java.Lang.Exception exception)
            {
                _result = result;
                _exception = exception;
            }

            public override bool IsComplete => true;

            public override bool IsSuccessful => _exception == null;

            /// <summary>
            /// On failure this throws a RuntimeException holding only the exception's message,
            /// whereas the library throws a RuntimeExecutionException with the exception as its
            /// cause.
            /// </summary>
            public override Java.Lang.Object Result => _exception == null ? _result : throw new Java.Lang.RuntimeException(_exception.Message);

            public override Java.Lang.Exception Exception => _exception;
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Reads the task's state at once rather than waiting for it to complete, which works here
        /// only because every task this stub makes is already complete.
        /// </summary>
        public static System.Threading.Tasks.Task<Java.Lang.Object> AsAsync(this Android.Gms.Tasks.Task task)
        {
            return task.IsSuccessful
                ? System.Threading.Tasks.Task.FromResult(task.Result)
                : System.Threading.Tasks.Task.FromException<Java.Lang.Object>(task.Exception);
        }

        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            return task.AsAsync().GetAwaiter();
        }
    }
}

namespace Java.IO
{
    [Register("java/io/IOException", DoNotGenerateAcw = true)]
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message)
            : base(message)
        {
        }

        public IOException(string message, Java.Lang.Throwable cause)
            : base(message, cause)
        {
        }
    }
}

namespace Firebase.Messaging
{
    [Register("com/google/firebase/messaging/FirebaseMessaging", DoNotGenerateAcw = true)]
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public bool AutoInitEnabled { get; set; }

        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.FromException(new Java.IO.IOException("SERVICE_NOT_AVAILABLE"));

        public Android.Gms.Tasks.Task DeleteToken() => Android.Gms.Tasks.Task.FromException(new Java.IO.IOException("SERVICE_NOT_AVAILABLE"));
    }

    [Register("com/google/firebase/messaging/RemoteMessage", DoNotGenerateAcw = true)]
    public sealed class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification)
        {
            Data = data;
            _notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => _notification;

        public sealed class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    [Register("com/google/firebase/messaging/FirebaseMessagingService", DoNotGenerateAcw = true)]
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }
}

namespace Firebase.Installations
{
    [Register("com/google/firebase/installations/FirebaseInstallations", DoNotGenerateAcw = true)]
    public sealed class FirebaseInstallations : Java.Lang.Object
    {
        public static FirebaseInstallations Instance { get; } = new FirebaseInstallations();

        public Android.Gms.Tasks.Task Delete() => Android.Gms.Tasks.Task.FromException(new Java.IO.IOException("SERVICE_NOT_AVAILABLE"));
    }
}
