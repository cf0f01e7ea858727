/*
 * Reads a named resource from the device as a chain of requests: ReadStart, one Read per segment,
 * then ReadStop, ending in a ReadData event. The public Read builds a RequestState that holds a
 * ReadState and starts Move. Each reply then comes back through ProcessResponse. There the current
 * request parses the reply, the caller's callback is told about it, and Move sends the next
 * request. ReadState.State records which step has been sent. The same RequestState is carried
 * through the whole read, and its Request is replaced at every step.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    public class ReadHandler : WorkbenchProtocol.CommandHandler
    {
        public ReadHandler(Q04PlusPacketHandler protocolStack)
            : base(protocolStack)
        {
        }

        /// <summary>
        /// Uses the class default timeout and 3 attempts per request.
        /// </summary>
        public Result Read(string resourceName, HandleResponseDelegate callback)
        {
            return Read(resourceName, callback, CDefaultTimeout, 3);
        }

        /// <summary>
        /// Returns once ReadStart has been sent or has failed; the rest of the read happens in
        /// ProcessResponse as replies arrive. Names longer than 32 characters are rejected before
        /// anything is sent, and a null name throws at the Length check.
        /// </summary>
        public Result Read(string resourceName, HandleResponseDelegate callback, int timeout, int attempts)
        {
            if (resourceName.Length > 32)
            {
                return new Result(Result.ErrorCode.ValidationErrorResourceNameTooLong, "ValidationErrorResourceNameTooLong");
            }

            ReadState state = new ReadState(resourceName);
            // Request stays null until ReadStart builds the first request inside Move.
            RequestState requestState = new RequestState()
            {
                Request = null,
                State = state,
                CommsParams = new CommsParams(timeout, attempts),
                ResponseCallback = callback,
                Handler = this
            };

            // Move is driven with a fresh success Result so the Idle step goes on to send
            // ReadStart. If the send fails the state stays at ReadStart and an error is returned.
            Result readResult = new Result();
            Move(requestState, readResult);
            if (ReadState.EState.ReadStart == state.State)
            {
                return new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadHandler.Read - ERROR: ReadStart could not be sent");
            }
            // On success this is still the fresh Result that was handed to Move, since Move never
            // replaces it.
            return readResult;
        }

        private Result ReadStart(RequestState requestState)
        {
            ReadState state = requestState.State as ReadState;

            if (null == state)
            {
                return new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadHandler.ReadStart - ERROR: state is not a ReadState or is null");
            }

            // Storing the request on requestState lets ProcessResponse route the reply to this
            // request's OnResponse.
            requestState.Request = new ReadStart(state.ResourceName, requestState.ResponseCallback);
            return SendRequest(requestState);
        }

        private Result Read(RequestState requestState)
        {
            ReadState state = requestState.State as ReadState;

            if (null == state)
            {
                return new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadHandler.Read - ERROR: state is not a ReadState or is null");
            }

            // ResourceId, SegmentNumber and TotalSegments are only read here. Within this class
            // only Move changes SegmentNumber, and ResourceId and TotalSegments are not assigned
            // at all.
            requestState.Request = new Read(state.ResourceId, state.SegmentNumber, state.TotalSegments, requestState.ResponseCallback);
            return SendRequest(requestState);
        }

        private Result ReadStop(RequestState requestState)
        {
            ReadState state = requestState.State as ReadState;

            if (null == state)
            {
                return new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadHandler.ReadStop - ERROR: state is not a ReadState or is null");
            }

            requestState.Request = new ReadStop(state.ResourceId, requestState.ResponseCallback);
            return SendRequest(requestState);
        }

        private Result ReadDone(RequestState requestState)
        {
            ReadState state = requestState.State as ReadState;

            if (null == state)
            {
                return new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadHandler.ReadDone - ERROR: state is not a ReadState or is null");
            }

            // State is already Idle by the time the callback below runs; Move sets Idle again
            // after this returns.
            state.State = ReadState.EState.Idle;
            ReadData data = new ReadData()
            {
                Data = state.Data,
                ResourceName = state.ResourceName
            };
            Result result = new Result();
            // This is a second event for the last reply, because ProcessResponse already raised
            // one for the ReadStop reply before it called Move.
            RaiseEvent(requestState.ResponseCallback, result, data);

            return result;
        }

        public override Response ProcessResponse(Response response, RequestState requestState)
        {
            ReadState state = requestState.State as ReadState;

            if (null == state)
            {
                return new Response(new Result(Result.ErrorCode.Unknown, "BulkTransfer.ReadHandler.ProcessResponse - ERROR: state is not a ReadState or is null"));
            }

            // Whichever of ReadStart, Read or ReadStop was sent last parses the reply.
            response = requestState.Request.OnResponse(response, requestState);

            if (response.Result.IsError())
            {
                // Errors are shifted by adding 28 to the code. A code of 2 becomes 30, and any
                // code of 4 or more reaches 32 or above and is replaced by ErrorBulkTransferLast.
                // The description and data are kept.
                Result.ErrorCode errorCode = (Result.ErrorCode)(28 + (int)response.Result.Code);
                if ((int)errorCode >= 32)
                {
                    errorCode = Result.ErrorCode.ErrorBulkTransferLast;
                }
                response = new Response(new Result(errorCode, response.Result.Description), response.Data);
            }

            // The callback gets every reply, errors included, before Move acts on it.
            RaiseEvent(requestState.ResponseCallback, response.Result, response.Data);

            // The reply's result drives the next step. An error result leaves State unchanged, so
            // no further request is sent for this read.
            Move(requestState, response.Result);
            return response;
        }

        /// <summary>
        /// Advances the read one step per call. Each case checks the input, sets the state to the
        /// step being attempted and sends its request. Only if the send succeeds does it move to
        /// the matching Sent state, so a failed send leaves State at ReadStart, Read or ReadStop.
        /// The cast is not checked, so requestState.State must be a ReadState.
        /// </summary>
        private void Move(RequestState requestState, Result input)
        {
            ReadState state = requestState.State as ReadState;
            switch (state.State)
            {
                case ReadState.EState.Idle:
                    {
                        //start the read process
                        if (true == input.IsError())
                        {
                            break;
                        }

                        state.State = ReadState.EState.ReadStart;
                        Result readStartResult = ReadStart(requestState);

                        if (true == readStartResult.IsError())
                        {
                            break;
                        }

                        state.State = ReadState.EState.ReadStartSent;
                    }
                    break;

                case ReadState.EState.ReadStartSent:
                    {
                        if (input.IsError())
                        {
                            break;
                        }

                        state.State = ReadState.EState.ReadStartConfirmed;
                        state.State = ReadState.EState.Read;
                        Result readResult = Read(requestState);

                        if (true == readResult.IsError())
                        {
                            break;
                        }

                        state.State = ReadState.EState.ReadSent;
                    }
                    break;

                // Each successful Read reply adds one to SegmentNumber before the comparison. With
                // TotalSegments 3, the reply that raises it to 2 requests segment 2, and the reply
                // that raises it to 3 sends ReadStop instead.
                case ReadState.EState.ReadSent:
                    {
                        if (input.IsError())
                        {
                            break;
                        }
                        else if ((++state.SegmentNumber) >= state.TotalSegments)
                        {
                            state.State = ReadState.EState.ReadConfirmed;
                            state.State = ReadState.EState.ReadStop;
                            Result readStopResult = ReadStop(requestState);
                            if (readStopResult.IsError())
                            {
                                break;
                            }
                            state.State = ReadState.EState.ReadStopSent;
                        }
                        else
                        {
                            state.State = ReadState.EState.ReadConfirmed;
                            state.State = ReadState.EState.Read;
                            Result readResult = Read(requestState);
                            if (true == readResult.IsError())
                            {
                                break;
                            }
                            state.State = ReadState.EState.ReadSent;
                        }
                    }
                    break;
                case ReadState.EState.ReadStopSent:
                    {
                        // The reply to ReadStop is checked for errors before the read is done.
                        if (input.IsError())
                        {
                            break;
                        }

                        state.State = ReadState.EState.ReadStopConfirmed;
                        // The final ReadData event is raised here, carrying whatever Data the
                        // ReadState holds.
                        Result readDoneResult = ReadDone(requestState);
                        if (readDoneResult.IsError())
                        {
                            break;
                        }
                        state.State = ReadState.EState.Idle;
                    }
                    break;
            }
        }
        private bool IsErrorRecoverable(Result result)
        {
            return true;
        }
    }
}
