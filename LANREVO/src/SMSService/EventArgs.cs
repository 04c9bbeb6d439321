/*
 * Wraps the outcome of each asynchronous SMS call for its completed event. The base
 * AsyncCompletedEventArgs keeps the error, the cancelled flag and the caller's state object, and
 * each subclass keeps the call's raw result array alongside them. All seven classes follow one
 * shape and differ only in name.
 */
namespace LANREVO.SMSService
{
    using System;
    using System.ComponentModel;

    // The completed-event arguments of the SMS web service's asynchronous calls, as the proxy
    // generator writes them: each holds the call's results.

    public partial class ChangePasswordCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Return values of the call, kept as an untyped array; a reader casts each element to the
        /// type the operation returns.
        /// </summary>
        private object[] results;
        /// <summary>
        /// Internal, so only code in this assembly can build one; the three trailing arguments go
        /// to the base unchanged.
        /// </summary>
        internal ChangePasswordCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }

    public partial class CreditsAvaliableCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal CreditsAvaliableCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }

    public partial class ReceivedMessagesCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        /// <summary>
        /// Same shape as above; because the results are untyped, a mismatch between the cast a
        /// reader uses and what the service returns shows up only at run time.
        /// </summary>
        internal ReceivedMessagesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }

    public partial class SendSMSCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal SendSMSCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }

    public partial class SendSMSSimpleCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal SendSMSSimpleCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }

    public partial class MessageStatusCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal MessageStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }

    public partial class MessageStatusSimpleCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal MessageStatusSimpleCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
    }
}
