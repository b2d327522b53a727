/*
 * Token record built on BaseToken whose type is always reported as Bearer.
 */
using System;

namespace Solvelia.SSLVPN.Cloud.ValueObjects
{
    public record AccessToken : BaseToken
    {
        public string Type => "Bearer";
    }
}
