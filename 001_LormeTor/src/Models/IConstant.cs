/*
 * Declares per-platform values; WSHandler posts to ServerAddress and copies Info into each
 * request's DI.
 */
using System;

namespace LormeTor.Models
{
    public interface IConstant
    {
        string ServerAddress { get; }

        string DeviceID { get; }

        string Version { get; }

        string PublicKey { get; }
        string SenderNumber { get; }
        string Info { get; }
        
    }
}
