/*
 * Holds an organization's names, description, email, identifier and delivery contacts, along with
 * the FlexNet user-organization detail record.
 */
using System;
using System.Data.SqlClient;
using Flexnet.Entitlement;
using Flexnet.Userorg;
using log4net;

namespace FnoConnection
{
    public class Organization
    {
        private string _name;
        private string _displayName;
        private string _emailAddress;
        private Guid _guid;

        public String  DeliveryEmail { get; set; }

        public String DeliveryEmailCC { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        /// <summary>
        /// Raw detail record from the FlexNet user-org service, kept beside the flattened
        /// properties; nothing in this class keeps the two in sync.
        /// </summary>
        public organizationDetailDataType FnoOrgDetailDataType { get; set; }

        public bool HasCADVentProducts { get; set; }

        /// <summary>
        /// Strings start empty rather than null, and the Guid starts as Guid.Empty, so unset values
        /// read as empty.
        /// </summary>
        public Organization()
        {
            _name = "";
            _displayName = "";
            _description = "";
            _emailAddress = "";
            _guid = Guid.Empty;
        }
        /// <summary>
        /// Takes only the name and display name; all other fields get the same defaults as the
        /// parameterless constructor.
        /// </summary>
        public Organization(string name, string displayName)
        {
            _name = name;
            _displayName = displayName;
            _description = "";
            _emailAddress = "";
            _guid = Guid.Empty;
        }

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public String DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }
        /// <summary>
        /// Set here and again in both constructors, so Description is empty, not null, until it is
        /// assigned.
        /// </summary>
        private string _description = "";
        public String Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        public String EmailAddress
        {
            get
            {
                return _emailAddress;
            }
            set
            {
                _emailAddress = value;
            }
        }
        public Guid Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

    }
}
