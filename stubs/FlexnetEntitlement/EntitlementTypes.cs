// Stand-in for the FlexNet Operations entitlement proxy types: the line-item fields that the licence code reads.
namespace Flexnet.Entitlement
{
    public enum StateType { ACTIVE, INACTIVE, OBSOLETE }

    public enum LineItemType { ADD, REPLACE, UPGRADE, RENEW }

    public class activationIdPrimaryKeysType { public string activationId; }
    public class activationIdIdentifierType { public activationIdPrimaryKeysType primaryKeys; }
    public class productPrimaryKeysType { public string name; }
    public class productIdentifierType { public productPrimaryKeysType primaryKeys; }
    public class partNumberPrimaryKeysType { public string partId; }
    public class partNumberIdentifierType { public partNumberPrimaryKeysType primaryKeys; }
    public class durationType { public int numDuration; public string durationUnit; }

    public class entitlementLineItemPropertiesType
    {
        public activationIdIdentifierType activationId;
        public productIdentifierType product;
        public partNumberIdentifierType partNumber;
        public StateType state;
        public bool isPermanent;
        public System.DateTime expirationDate;
        public bool expirationDateSpecified;
        public durationType term;
        public LineItemType lineItemSupportAction;
        public bool lineItemSupportActionSpecified;
    }
}

namespace Flexnet.Userorg
{
    public class organizationDetailDataType
    {
        public string name;
        public string displayName;
    }
}
