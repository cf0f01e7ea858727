/*
 * Carries the outcome of a protocol operation as an error code, a description and optional extra
 * text. These are fixed at construction and read only through getters. The parameterless
 * constructor means Success, and the others take any code. IsError treats both Success and
 * Progress as non-errors, so partial results such as a bulk-transfer segment follow the same path
 * as final successes.
 */
namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    using System;

    public class Result
    {
        /// <summary>
        /// Some names are aliases with equal values: NoError is Success (0), SuccessProgress is
        /// Progress (1), and ErrorBulkTransferBase is ErrorBulkTransferSuccess (28). Codes 28 to 32
        /// form the bulk-transfer group, and 33 onwards form the validation group.
        /// </summary>
        public enum ErrorCode : int
        {
            None = -1,
            Success = 0,
            NoError = Success,
            Progress = 1,
            SuccessProgress = Progress,
            Unknown = 2,
            InUse = 3,
            InvalidParameters = 4,
            ErrCommandHandler = 5,
            ErrProtocolStack = 6,
            QueueFull = 7,
            CannotAllocateFrameBuffer = 8,
            JsonSerializationFailed = 9,
            PayloadTooLarge = 10,
            PayloadEncoding = 11,
            PayloadEncodingOrPacking = 12,
            PortClosed = 13,
            NoResponse = 14,
            Checksum = 15,
            UnsupportedCommand = 16,
            NotEnoughData = 17,
            JsonCannotParse = 18,
            JsonResponseHandlingError = 19,
            JsonWrongDataType = 20,
            JsonUnsupportedVersion = 21,
            JsonIdMismatch = 22,
            JsonApplication = 23,
            PayloadDecoding = 24,
            DataTypeMismatch = 25,
            DataLengthMismatch = 26,
            CommandFailed = 27,
            ErrorBulkTransferSuccess = 28,
            ErrorBulkTransferBase = ErrorBulkTransferSuccess,
            ErrorBulkTransferCmdNotSupported = 29,
            ErrorBulkTransferFileDoesntExist = 30,
            ErrorBulkTransferFileAccess = 31,
            ErrorBulkTransferLast = 32,
            ValidationErrorFirst = 33,
            ValidationErrorResourceNameTooLong = 34,
            ValidationErrorUnexpectedSubCmd = 35,
            ValidationErrorNoPayloadHeader = 36,
            ValidationErrorWrongLength = 37,
            ValidationErrorMismatchingSubCommand = 38,
            ValidationErrorMismatchingResourceId = 39,
            ValidationErrorMismatchingSegment = 40,
            ValidationErrorSegmentCountOverflow = 41,
            ValidationErrorChunkTooLarge = 42,
            ValidationErrorBufferOverflow =43,
            ValidationErrorSegmentSizeTooLarge = 44,
            ValidationErrorReadStartReplyPayloadTooShort = 45,
            ValidationErrorReadReplyPayloadTooShort = 46,
            ValidationErrorReadStopReplyPayloadTooShort = 47,
            ValidationErrorWriteStartReplyPayloadTooShort = 48,
            ValidationErrorWriteReplyPayloadTooShort = 49,
            ValidationErrorWriteStopReplyPayloadTooShort = 50,
            ImplementationErrorCannotAllocateBuffer = 51,
        };

        /// <summary>
        /// These initial values are always overwritten, because each constructor assigns all three
        /// fields.
        /// </summary>
        private ErrorCode m_code = ErrorCode.None;
        private string m_description = "None";
        private string m_extraInformation = "";

        public Result()
        { 
            m_code = ErrorCode.Success;
            m_description = "Success";
            m_extraInformation = "";
        }

        /// <summary>
        /// Extra information starts empty; use the three-argument form to supply it.
        /// </summary>
        public Result(ErrorCode code, string description)
        {
            m_code = code;
            m_description = description;
            m_extraInformation = "";
        }

        public Result(ErrorCode code, string description, string extraInformation)
        {
            m_code = code;
            m_description = description;
            m_extraInformation = extraInformation;
        }

        public bool IsError()
        {
            // Every other code counts as an error, including None (-1) and the bulk-transfer
            // success code 28, since only 0 and 1 pass.
            if (m_code != ErrorCode.Success && m_code != ErrorCode.Progress) // In-progress results are not errors either
            {
                return true;
            } else {
                return false;
            }
        }

        public ErrorCode Code
        {
            get
            {
                return m_code;
            }
        }

        public string Description
        {
            get
            {
                return m_description;
            }
        }

        public string ExtraInformation
        {
            get
            {
                return m_extraInformation;
            }
        }
    }
}
