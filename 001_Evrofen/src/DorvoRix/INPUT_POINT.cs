/*
 * Input points: each holds one callback, typed or parameterless.
 */
using System;

namespace DorvoRix
{
    public class INPUT_POINT<T>
    {
        public Action<T> Handler;
    }

    public class INPUT_POINT
    {
        public Action Handler;
    }
}
