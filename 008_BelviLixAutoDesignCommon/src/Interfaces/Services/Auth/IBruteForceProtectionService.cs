/*
 * Gives how long to wait before the next attempt for an id.
 */
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Auth
{
    public interface IBruteForceProtectionService
    {
        TimeSpan GetDelay(string id);
    }
}
