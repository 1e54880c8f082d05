/*
 * Writes validation errors onto a MAD result by reflection, setting the first public property
 * named ValidationErrors on the result's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Logic.Extensions.Internal
{
	internal static class MADResultExtensions
	{
		public static bool TrySetValidationErrors(this IMADResult result, IEnumerable<IValidationError> validationErrors)
		{
			// Any failure is swallowed and reported as false, including a null result, a missing
			// property, a getter-only property or an incompatible value.
			try
			{
				result.SetValidationErrors(validationErrors);
				return true;
			}
			catch (Exception) { }

			return false;
		}
		
		public static void SetValidationErrors(this IMADResult result, IEnumerable<IValidationError> validationErrors)
		{
			result.GetType().GetProperties().Where(pi => pi.Name == "ValidationErrors").First().SetValue(result, validationErrors);
		}
	}
}
