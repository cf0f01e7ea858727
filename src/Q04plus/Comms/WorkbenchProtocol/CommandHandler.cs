using System;
using System.ComponentModel;
using Workbench.Q04plus;
using Workbench.Q04plus.Comms.WorkbenchProtocol;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    /// <summary>
    /// Base for handlers that wrap requests with default comms parameters, send them through the
    /// protocol stack and post replies back to the thread that built the handler.
    /// </summary>
    public class CommandHandler
    {
        // overridable constants
        protected const int CDefaultTimeout     = 4000;
        protected const int CDefaultAttempts    = 3;

        protected Q04PlusPacketHandler m_protocolStack;
        protected AsyncOperation m_asyncOperation;

        public CommandHandler(Q04PlusPacketHandler protocolStack)
        {
            m_protocolStack = protocolStack;
            // The operation captures the synchronization context of the constructing thread, so
            // handlers built on the UI thread deliver callbacks on it.
            m_asyncOperation = AsyncOperationManager.CreateOperation(null);
        }

        

        /// <summary>
        /// Override this method and return the name of the command handler (for debugging purposes)
        /// </summary>
        /// <returns></returns>
        public virtual string GetName()
        {
            return "Base.CommandHandler";
        }

        /// <summary>
        /// Create a requestState out of a request and send it to the protocolStack
        /// </summary>
        /// <param name="request">the request to handle</param>
        /// <returns></returns>
        #region SendRequest
        public Result SendRequest(Request request)
        {
            // Returns an error Result instead of throwing when no protocol stack was given to the
            // constructor.
            if (m_protocolStack == null)
            {
                return new Result(Result.ErrorCode.ErrProtocolStack, "No protocol stack (the CommandHandler may not have been correctly initialized)");
            }

            // Each request gets a fresh EState and the default 4000 timeout with 3 attempts; use
            // the RequestState overload to send other values.
            RequestState requestState = new RequestState()
                        {
                            Request = request,
                            ResponseCallback = request.Callback,
                            State = new EState(),
                            CommsParams = new CommsParams(CDefaultTimeout, CDefaultAttempts),
                            Handler = this
                        };

            return m_protocolStack.Send(requestState);
        }

        /// <summary>
        /// This override of SendRequest allows to send a requestState (as opposed to <b>just</b> a request).
        /// It allows to explicitly specify the reques commsParams, state, etc. if need be.
        /// </summary>
        /// <param name="requestState">the requestState to send</param>
        /// <returns></returns>
        public Result SendRequest(RequestState requestState)
        {
            // The caller's RequestState is passed on as given; its Handler and CommsParams are not
            // filled in here.
            if (m_protocolStack == null)
            {
                return new Result(Result.ErrorCode.ErrProtocolStack, "No protocol stack (the CommandHandler may not have been correctly initialized)");
            }
            return m_protocolStack.Send(requestState);
        }

        #endregion

        /// <summary>
        /// Override this method to handle a response.
        /// Don't, however, forget to call <code>base.ProcessResponse(response, requestState)</code>
        /// somewhere, for example as the first thing to do, as it executes the response handling
        /// defined where the requests are created.
        /// Ex:
        /// <code>
        /// response = base.ProcessResponse(response, requestState);
        /// bool isValid = (bool)response.Data;
        /// if(isValid) { -- hndle the response } else { -- handle the error }
        /// </code>
        /// </summary>
        /// <param name="response">the response returned by the protocol stack incl. result</param>
        /// <param name="requestState">request state describing the data transfer</param>
        /// <returns></returns>
        #region ProcessResponse
        public virtual Response ProcessResponse(Response response, RequestState requestState)
        {
            // allow to handle the response at the level of the request (i.e., the client, not the protocol)
            response = requestState.Request.OnResponse(response, requestState);

            // call the event handler provided by the client
            // NOTE: this has to go at the end (after the previous call to OnResponse) because we could be in a state-based protocol,
            // and the responseCallback can include a call to SendRequest()
            RaiseEvent(requestState.ResponseCallback, new object[] { response.Result, response.Data });

            return response;
        }
        #endregion

        /// <summary>
        /// Posts the delegate through the captured async operation, so the call runs later on the
        /// context's thread and not on the caller's.
        /// </summary>
        protected void RaiseEvent(Delegate eventDelegate, params object[] args)
        {
            m_asyncOperation.Post(delegate(object argobj)
            {
                // A null delegate is skipped, so a request without a callback still completes.
                if (eventDelegate != null)
                {
                    try
                    {
                        // Any exception thrown by the callback is swallowed, so a faulty client
                        // handler cannot stop reply processing.
                        eventDelegate.DynamicInvoke(argobj as object[]);
                    }
                    catch (Exception)
                    {
                    }
                }              
            }
            , args);
        }
    }
}
