/*
 * Builds a Qmodel template from the base light template for ecid.Qmodel, removes three attributes,
 * and adds attribute 1115 as a list of shorts with an empty value.
 */
using RenroTo.Models;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.QbaseHandlers
{
	public class QmodelFactory: BaseElementFactory
	{
		public Qmodel GetQmodelTemplate()
		{
			Qmodel qmodel = new Qmodel();

			this.AddBaseElementLightTemplate(ecid.Qmodel, qmodel);

			// Attribute keys are matched by their GetMCName form.
			List<string> doNotAddTheseAttributes = new List<string>(Array.ConvertAll<short, string>(
				new short[] { eaid.CTL_OBJECT_ID, eaid.CTL_ART_NUMBER, eaid.MATERIAL }, s => eaid.GetMCName(s)));

			// Iterates over a copy of the keys so that Remove does not change the collection being
			// enumerated.
			foreach (string attrib_name in new List<string>(qmodel.Attributes.Keys))
			{
				if (doNotAddTheseAttributes.Contains(attrib_name))
				{
					qmodel.Attributes.Remove(attrib_name);
				}
			}

			qmodel.AddAttribute(1115, typeof(List<short>), CommonUtils.GetName<el<short>>(new el<short>(1115)), string.Empty);

			return qmodel;
		}
	}
}
