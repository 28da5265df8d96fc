/*
 * Plain data types for sending email and SMS to chosen members, groups and teachers, and for the
 * replies those sends return. None of them has logic of its own; they only carry values.
 */
using System;
using System.Collections.Generic;

namespace Capture.Common.Models
{
    public class SmsEmail
    {
    }

    /// <summary>
    /// Pairs a file name with the file's raw bytes.
    /// </summary>
    public class Attachment
    {
        public string FileName { get; set; }

        public byte[] Value { get; set; }
    }
    /// <summary>
    /// Pairs an int key with a text value and a presence flag.
    /// </summary>
    public class TeacherList
    {
        public int Key { get; set; }

        public String Value { get; set; }

        public bool IsPresent { get; set; }

    }

    /// <summary>
    /// Recipients come from the two "all" flags and from the three Guid lists. The lists have no
    /// initializer, so they are null until assigned.
    /// </summary>
    public class EmailMessage
    {
        public bool AllTeachers
        {
            get;set;
        }


        public bool AllStudents
        {
            get;
            set;
        }

        public List<Guid> Members
        {
            get;
            set;
        }

        public List<Guid> Groups
        {
            get;
            set;
        }

        public List<Guid> Teachers
        {
            get;
            set;
        }

        public string Subject
        {
            get; set;
        }

        public string Message
        {
            get; set;
        }

        /// <summary>
        /// Unlike Attachment, these attachments are raw byte arrays with no file names.
        /// </summary>
        public List<byte[]> upload { get; set; }

    }

    public class SmsMessage
    {
        public bool AllTeachers
        {
            get; set;
        }

        public bool AllStudents
        {
            get; set;
        }

        public List<Guid> Members
        {
            get; set;
        }

        public List<Guid> Groups
        {
            get; set;
        }

        public List<Guid> Teachers
        {
            get; set;
        }
        public string Message
        {
            get; set;
        }
    }

    public class EmailResponse
    {
        public string Message { get; set; }

    }

    public class SmsResponse
    {
        /// <summary>
        /// Maps each SmsError to the Guids of the recipients it affected.
        /// </summary>
        public Dictionary<SmsError, List<Guid>> Errors
        {
            get; set;
        }
        public string Message
        {
            get; set;
        }

        public bool Success
        {
            get; set;
        }

    }

    public class WarningMessage
    {
        public string message { get; set; }
        public string numbers { get; set; }
    }

    /// <summary>
    /// Carries a status text plus warnings. Each warning holds a message and the numbers it
    /// concerns, joined in one string.
    /// </summary>
    public class SendSMSResponse
    {
        public string status { get; set; }
        public List<WarningMessage> warnings { get; set; }
    }
}
