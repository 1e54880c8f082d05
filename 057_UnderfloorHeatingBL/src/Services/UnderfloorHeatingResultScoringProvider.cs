/*
 * Hands out a new, default result scoring object on each request.
 */
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
   public class UnderfloorHeatingResultScoringProvider : IUnderfloorHeatingResultScoringProvider
   {
      public UnderfloorHeatingResultScoring GetResultScoring()
      {
         return new UnderfloorHeatingResultScoring();
      }
   }
}
