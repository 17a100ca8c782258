/*
 * Request privileges as bit flags; values combine with bitwise OR, and None is zero.
 */
using System;

namespace Renvetec.BusinessLayer.Api
{
    [Flags]
    public enum RequestPrivilege
    {
        None = 0,
        Admin = 1,
        Server = 2,
        User = 4,
        Anonymous = 8,
        Private = 16
    }
}
