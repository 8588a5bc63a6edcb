/*
 * Exception with the LANG.err_beta_expired text, or one that wraps a given exception through the
 * base class.
 */
using System;

using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Error
{
    public class FAError_Beta_Expired : FAError_BaseException
    {
        public FAError_Beta_Expired() : base(LANG.err_beta_expired)
        {
        }
        public FAError_Beta_Expired(Exception e) : base(e)
        {
        }
    }
}
