namespace QUABETO.ComLib.Mail
{
    /// <summary>
    /// Holds one message as plain strings. No field is checked or parsed here.
    /// </summary>
    public class EMAIL
    {
        ///<summary>
        /// Email người gửi
        ///<summary>
        public string FROM { get; set; }

        ///<summary>
        /// Email người nhận
        ///<summary>
        public string TO { get; set; }

        ///<summary>
        /// Email người nhận
        ///<summary>
        public string CC { get; set; }

        ///<summary>
        /// Email người nhận
        ///<summary>
        public string BCC { get; set; }

        ///<summary>
        /// File đính kèm
        ///<summary>
        public string ATTACHED { get; set; }

        ///<summary>
        /// Tiêu đề của email
        ///<summary>
        public string SUBJECT { get; set; }

        ///<summary>
        /// Nội dung của email
        ///<summary>
        public string BODY { get; set; }

        /// <summary>
        /// Copy đối tượng email
        /// </summary>
        /// <returns>EMAIL</returns>
        public EMAIL Copy()
        {
            // A shallow copy is enough because every property is an immutable string, so
            // reassigning a property on the copy never changes the original.
            return (EMAIL)this.MemberwiseClone();
        }

    }
}
