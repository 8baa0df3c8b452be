/*
 * Disables body model validation: ShouldValidateType returns false for every type.
 */
using System;
using System.Web.Http.Validation;
using System.Collections.Concurrent;

namespace Alnotor.ZalvaVik.API.V1
{
  internal class CustomBodyModelValidator : DefaultBodyModelValidator
  {
    public override bool ShouldValidateType(Type type)
    {
      return false;
    }
  }
}
