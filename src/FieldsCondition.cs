using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace QUABETO.ComLib
{
    /// <summary>
    /// Filter fields specified for querying.
    /// </summary>
    public class FieldsCondition
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public FieldsCondition()
        {
            m_strFIELDS = "";
            m_bEXCLUDE = false;
            m_strCONDITIONFIELDS = "";
            m_strCONDITIONVALUES = "";
        }

        /// <summary>
        /// Constructor for filter fields specified.
        /// </summary>
        /// <param name="fields">Array of fields to be queried in DB.</param>
        /// <param name="exclude">False if return only fields in list and true if Except listed fields.</param>
        public FieldsCondition(string fields, bool exclude)
        {
            // The list is stored as given, without splitting or validation; null is kept as null.
            m_strFIELDS = fields;
            m_bEXCLUDE = exclude;
            m_strCONDITIONFIELDS = "";
            m_strCONDITIONVALUES = "";
        }

        /// <summary>
        /// Constructor for filter fields specified.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="exclude"></param>
        /// <param name="conditionfields"></param>
        /// <param name="conditionvalues"></param>
        public FieldsCondition(string fields, bool exclude, string conditionfields, string conditionvalues)
        {
            // Condition fields and values are stored independently. Nothing here checks that their
            // counts match.
            m_strFIELDS = fields;
            m_bEXCLUDE = exclude;
            m_strCONDITIONFIELDS = conditionfields;
            m_strCONDITIONVALUES = conditionvalues;
        }

        /// <summary>
        /// The initializers run before any constructor body, so the constructors' resets only
        /// matter when they pass different values.
        /// </summary>
        private string m_strFIELDS = "";
        private bool m_bEXCLUDE = false;
        private string m_strCONDITIONFIELDS = "";
        private string m_strCONDITIONVALUES = "";
        /// <summary>
        /// Fields list for query. ("NAME;CODE;STT;CREATE_FLAG")
        /// </summary>
        public string FIELDS
        {
            get { return m_strFIELDS; }
            set { m_strFIELDS = value; }
        }

        /// <summary>
        /// False if return only fields in list and true if Except listed fields.
        /// </summary>
        public bool EXCLUDE
        {
            get { return m_bEXCLUDE; }
            set { m_bEXCLUDE = value; }
        }

        public string CONDITIONFIELDS
        {
            get { return m_strCONDITIONFIELDS; }
            set { m_strCONDITIONFIELDS = value; }
        }

        public string CONDITIONVALUES
        {
            get { return m_strCONDITIONVALUES; }
            set { m_strCONDITIONVALUES = value; }
        }

        /// <summary>
        /// Lists the public property names of the runtime type, so a subclass adds its own
        /// properties. Reflection does not guarantee their order, so callers should not rely on it.
        /// </summary>
        public List<string> ListProperty()
        {
            var properties = this.GetType().GetProperties();
            return properties?.Select(x => x.Name)?.ToList();
        }
    }
}
