/*
 * Drives a bulk write of a byte array to a named resource as a chain of requests: WriteStart, one
 * Write per segment, then WriteStop. Write builds a WriteState and a RequestState and calls Move
 * to send WriteStart. Each later reply arrives through ProcessResponse, which parses it with the
 * current request's OnResponse, reports progress to the callback and calls Move to send the next
 * request. Move keys off WriteState.State, so the state must match the request whose reply is
 * arriving. The counters in WriteState are shared by every step of one transfer.
 */
using System;
using System.Diagnostics;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    public class WriteHandler : WorkbenchProtocol.CommandHandler
    {
        public WriteHandler(Q04PlusPacketHandler protocolStack)
            : base(protocolStack)
        {
        }

        public Result Write(String resourceName, byte[] data, HandleResponseDelegate callback)
        {
            // Uses the base class default timeout and 3 attempts.
            return Write(resourceName, data, callback, CDefaultTimeout, 3);
        }

        public Result Write(String resourceName, byte[] data, HandleResponseDelegate callback, int timeout, int attempts)
        {
            // Names of up to 32 characters pass, and a 33-character name is rejected before any
            // state is built or anything is sent. A null name throws NullReferenceException here,
            // since nothing catches it.
            if (resourceName.Length > 32)
            {
                return new Result(Result.ErrorCode.ValidationErrorResourceNameTooLong, "ValidationErrorResourceNameTooLong");
            }

            WriteState state = new WriteState(resourceName, data);

            // Request starts as null. Each step stores its new request object here before sending,
            // and ProcessResponse later calls that object's OnResponse, so the stored request must
            // be the one whose reply is due.
            RequestState requestState = new RequestState
            {
                Request = null,
                State = state,
                CommsParams = new CommsParams(timeout, attempts),
                ResponseCallback = callback,
                Handler = this
            };

            // This synthetic success response makes Move take its Idle branch when the state is
            // Idle, which resets the counters and sends WriteStart.
            Move(requestState, new Response(new Result()));
            // Success here only means the transfer was started; the outcome arrives through the
            // callback. If WriteStart could not be sent the state stays at WriteStart.
            if (WriteState.EState.WriteStart == state.State)
            {
                return new Result(Result.ErrorCode.Unknown, "BulkTransfer.WriteHandler.Write - ERROR: WriteStart could not be sent");
            }
            return new Result();
        }

        private Result WriteStart(RequestState requestState)
        {
            Debug.WriteLine("WriteHandler.WriteStart");
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.WriteStart");

            // ResourceId and SegmentSize are expected to come from the WriteStart reply, since
            // GetTotalSegments needs a segment size that is not zero.
            requestState.Request = new WriteStart(writeState.ResourceName, (uint)writeState.Data.Length, requestState.ResponseCallback);
            return SendRequest(requestState);
        }

        private Result Write(RequestState requestState)
        {
            Debug.WriteLine("WriteHandler.Write");
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.Write");
            // The whole Data array goes to the Write request together with ResourceId, the segment
            // number and the segment size; no slice is cut here. SegmentNumber is 0 for the first
            // Write because BeforeWriteStart cleared it.
            Write write = new Write(writeState.ResourceId, writeState.SegmentNumber, writeState.SegmentSize, writeState.Data, requestState.ResponseCallback);
            requestState.Request = write;
            return SendRequest(requestState);
        }

        private Result WriteStop(RequestState requestState)
        {
            Debug.WriteLine("WriteHandler.WriteStop");
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.WriteStop");
            requestState.Request = new WriteStop(writeState.ResourceId, requestState.ResponseCallback);
            return SendRequest(requestState);
        }

        private Result WriteDone(RequestState requestState)
        {
            Debug.WriteLine("WriteHandler.WriteDone");
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.WriteDone");

            // The transfer is marked Idle before the callback runs, so the callback sees it as
            // finished.
            writeState.State = WriteState.EState.Idle;

            Result result = new Result();

            // This final event carries WriteData with the resource name, the segment count and the
            // total byte length, in place of the ProgressData sent for each reply.
            RaiseEvent(requestState.ResponseCallback, result, new WriteData(writeState.ResourceName, writeState.TotalSegments, (UInt32)writeState.Data.Length));

            return result;
        }

        public override Response ProcessResponse(Response response, RequestState requestState)
        {
            try
            {
                Debug.WriteLine("WriteHandler.ProcessResponse: " + requestState.Request.Method);

                WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.ProcessResponse");

                // OnResponse runs before Move so that any fields it fills from the reply are in
                // place when Move builds the next request. Examples are the ResourceId and
                // SegmentSize that the WriteStart reply is expected to supply.
                response = requestState.Request.OnResponse(response, requestState);
                if (response.Result.IsError())
                {
                    // Error codes are shifted into the bulk-transfer block by adding their numeric
                    // value to ErrorBulkTransferBase. For example, a code with value 4 becomes
                    // ErrorBulkTransferBase + 4, and any sum at or past ErrorBulkTransferLast is
                    // clamped to ErrorBulkTransferLast. The description and the response data are
                    // kept.
                    Result.ErrorCode translatedResult = (Result.ErrorCode)((int)Result.ErrorCode.ErrorBulkTransferBase + (int)response.Result.Code);
                    if (translatedResult >= Result.ErrorCode.ErrorBulkTransferLast)
                    {
                        translatedResult = Result.ErrorCode.ErrorBulkTransferLast;
                    }
                    response = new Response(new Result(translatedResult, response.Result.Description), response.Data);
                }

                // Progress is reported for every reply, error or not, and before Move updates the
                // counters, so it shows the values from before this reply is counted. For 1000
                // bytes in 256-byte segments the events read 0/0 for the WriteStart reply (the
                // count is not yet computed), 0/4, 1/4, 2/4 and 3/4 for the four Write replies,
                // and 4/4 for the WriteStop reply.
                RaiseEvent(requestState.ResponseCallback, response.Result, new ProgressData(writeState.SegmentNumber, writeState.TotalSegments, writeState.BytesSoFar, (UInt32)writeState.Data.Length));

                // move to next state
                Move(requestState, response);
                return response;

            }
            catch (Exception ex)
            {
                // Any exception from GetWriteState, OnResponse or Move ends up here, including the
                // DivideByZeroException that GetTotalSegments raises when SegmentSize is 0. The
                // callback gets an Unknown result with no data, and WriteState.State is left
                // wherever the throw happened.
                Result exResult = new Result(Result.ErrorCode.Unknown, ex.Message);
                RaiseEvent(requestState.ResponseCallback, exResult, null);
                return new Response(exResult, null);
            }
        }

        // Perform state transition depending on repsonse from the RTU
        private void Move(RequestState requestState, Response response)
        {
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.Move");

            // Only Idle and the three ...Sent states have a case. WriteStart, Write, WriteStop and
            // the ...Confirmed states are held only while a step is in progress; if SendRequest
            // fails, the state stays on one of them and later calls to Move fall to default and do
            // nothing.
            switch (writeState.State)
            {
                case WriteState.EState.Idle:
                    // On an error response every branch leaves the state unchanged and sends
                    // nothing, so Move takes the transfer no further.
                    if (response.Result.IsError())
                    {
                    }
                    else
                    {
                        // Send WriteStart
                        BeforeWriteStart(requestState);
                        writeState.State = WriteState.EState.WriteStart;
                        Result requestResult = WriteStart(requestState);
                        if (requestResult.IsError())
                        {
                        }
                        else
                        {
                            writeState.State = WriteState.EState.WriteStartSent;
                        }
                    }
                    break;
                case WriteState.EState.WriteStartSent:
                    if (response.Result.IsError())
                    {
                    }
                    else
                    {
                        // Send Write
                        writeState.State = WriteState.EState.WriteStartConfirmed;

                        // Prepare for first write
                        OnWriteStartSucceeded(requestState);

                        // TotalSegments has just been computed from SegmentSize as it stands after
                        // the WriteStart reply was parsed, and the first Write goes out for
                        // segment 0.
                        writeState.State = WriteState.EState.Write;
                        Result requestResult = Write(requestState);

                        if (requestResult.IsError())
                        {
                        }
                        else
                        {
                            writeState.State = WriteState.EState.WriteSent;
                        }
                    }
                    break;
                case WriteState.EState.WriteSent:
                    if (response.Result.IsError())
                    {
                    }
                    // check if we have sent all seg
                    else
                    {
                        writeState.State = WriteState.EState.WriteConfirmed;

                        // Prepare for next write
                        OnWriteSucceeded(requestState);

                        // SegmentNumber has already been incremented, so it counts acknowledged
                        // segments: with 4 segments, the fourth acknowledgement raises it to 4 and
                        // WriteStop is sent instead of another Write. With empty Data,
                        // TotalSegments is 0, yet one Write for segment 0 is sent before this test
                        // is first reached.
                        if (writeState.SegmentNumber >= writeState.TotalSegments)
                        {
                            // Send last ack message (ie WriteStop)
                            Debug.Assert(writeState.SegmentNumber <= writeState.TotalSegments);

                            writeState.State = WriteState.EState.WriteStop;
                            Result requestResult = WriteStop(requestState);
                            if (requestResult.IsError())
                            {
                            }
                            else
                            {
                                writeState.State = WriteState.EState.WriteStopSent;
                            }
                        }
                        else
                        {
                            // There are more segments, send next Write
                            writeState.State = WriteState.EState.Write;
                            Result requestResult = Write(requestState);

                            if (requestResult.IsError())
                            {
                            }
                            else
                            {
                                writeState.State = WriteState.EState.WriteSent;
                            }
                        }
                    }
                    break;
                // The WriteStop reply is checked for errors before the transfer finishes.
                case WriteState.EState.WriteStopSent:
                    if (response.Result.IsError())
                    {
                    }
                    else
                    {
                        writeState.State = WriteState.EState.WriteStopConfirmed;
                        // WriteDone returns a success result, so this branch ends back at Idle.
                        Result requestResult = WriteDone(requestState);
                        
                        if (requestResult.IsError())
                        {
                        }
                        else
                        {
                            writeState.State = WriteState.EState.Idle;
                        }
                    }
                    break;
                default:
                    // nothing to do! break and exit
                    break;
            }
        }

        /// <summary>
        /// Return the write state with a null check.
        /// </summary>
        /// <param name="requestState">State that should contain a write sub-state.</param>
        /// <param name="description">Description of this method to display in exception.</param>
        /// <returns>The write state</returns>
        private WriteState GetWriteState(RequestState requestState, string description)
        {
            // A null State also fails the is test, so a missing state and a wrongly typed one both
            // throw. Under ProcessResponse that exception becomes an Unknown result.
            if (requestState.State is WriteState == false)
            {
                string msg = string.Format("BTWRITE: {0} - ERROR: state is not a WriteState or is null", description);
                throw new Exception(msg);
            }
            return (WriteState)requestState.State;
        }


        /// <summary>
        /// Reset the state variables that can change in a bulk transfer call.
        /// </summary>
        /// <param name="writeState"></param>
        private void ResetState(WriteState writeState)
        {
            //
            // Update this with each bulk transfer call
            //
            writeState.BytesSoFar = 0;
            // State, ResourceName and Data are left alone; only the counters, ResourceId and
            // SegmentSize go back to zero.
            writeState.ChunkSize = 0;
            writeState.ResourceId = 0;
            writeState.SegmentNumber = 0;
            writeState.SegmentSize = 0;
            writeState.TotalSegments = 0;
        }

        /// <summary>
        /// Reset the state before the write starts.
        /// </summary>
        private void BeforeWriteStart(RequestState requestState)
        {
            Debug.WriteLine("ResetState -- WriteStart: ");
            
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.BeforeStart");
            ResetState(writeState);
        }

        /// <summary>
        /// Calculate the total number of segments from the segment size.
        /// </summary>
        private void OnWriteStartSucceeded(RequestState requestState)
        {
            Debug.WriteLine("OnWriteStartSucceeded: ");
            
            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.BeforeFirstWrite");
            // For example, 1000 bytes with a SegmentSize of 256 gives 4 segments.
            writeState.TotalSegments = GetTotalSegments((UInt32)writeState.Data.Length, writeState.SegmentSize);
        }
        
        /// <summary>
        /// Now update the state before sending another write segment.
        /// </summary>
        private void OnWriteSucceeded(RequestState requestState)
        {
            Debug.WriteLine("OnWriteSucceeded-ready to send next write: prepare state");

            WriteState writeState = GetWriteState(requestState, "BulkTransfer.WriteHandler.BeforeWrite");
            // This runs after each acknowledged Write and before the end-of-data test. BytesSoFar
            // grows by ChunkSize, which this class only ever sets, to 0, in ResetState.
            writeState.SegmentNumber++;
            writeState.BytesSoFar += writeState.ChunkSize;
        }

        private bool IsErrorRecoverable(Result result)
        {
            return true;
        }

        /// <summary>
        /// Calculate how many segments are all required for a fixed segment size and supplied total size.
        /// </summary>
        /// <param name="totalSize">A size that is segmented into fixed segment lengths.</param>
        /// <param name="segmentSize">The fixed segment length.</param>
        /// <returns>How many segments are required to hold the supplied total size.</returns>
        private UInt16 GetTotalSegments(UInt32 totalSize, UInt16 segmentSize)
        {
            // The count rounds up: 1000 bytes at 256 per segment is 3 whole segments with 232 left
            // over, so 4, while 1024 bytes gives exactly 4. A segmentSize of 0 throws
            // DivideByZeroException.
            UInt32 totalSegments = totalSize / segmentSize;
            UInt32 remainder = totalSize % segmentSize;

            // The UInt16 cast keeps only the low 16 bits, so a count above 65535 wraps; for
            // example, 70000 becomes 4464.
            return (UInt16)(remainder == 0 ? totalSegments : totalSegments + 1);
        }
    }

}
