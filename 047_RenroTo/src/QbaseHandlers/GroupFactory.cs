/*
 * Builds a group from the full base template, removes three of its attributes, and adds
 * CTL_LAST_MOD_TIME typed as long.
 */
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Utils;

namespace RenroTo.QbaseHandlers
{
    public class GroupFactory : BaseElementFactory
    {
        public Group GetGroupTemplate()
        {
            var group = new Group();
            AddBaseElementTemplate(cid.CCTL_GROUP, group);

            var createdAttrNames = new List<string>(Array.ConvertAll(
                new short[] { eaid.CTL_IDENTIFIER, eaid.CTL_OBJECT_ID, eaid.CTL_REMARKS },
                delegate (short s) { return eaid.GetMCName(s); }));
            // Looping over a copy of the keys lets entries be removed safely during the loop. A
            // key is removed only if it equals a name that eaid.GetMCName returns for one of the
            // three ids.
            foreach (var name in new List<string>(group.Attributes.Keys))
            {
                if (createdAttrNames.Contains(name))
                {
                    group.Attributes.Remove(name);
                }
            }
            group.AddAttribute(eaid.CTL_LAST_MOD_TIME, typeof(long), CommonUtils.GetName(new { eaid.CTL_LAST_MOD_TIME }), String.Empty);
            return group;
        }
    }

}
