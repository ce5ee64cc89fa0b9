/*
 * Exception that carries only a caller-supplied message and adds no other state.
 */
using System;

namespace _valrevel.ModelsDirectory.Api.Client
{
    public class TokenExpiredException : Exception
    {
        public TokenExpiredException(string message) : base(message)
        {
        }
    }
}
