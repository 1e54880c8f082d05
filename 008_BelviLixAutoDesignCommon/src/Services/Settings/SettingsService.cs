/*
 * An implementation of ISettingsService that declares no members of its own.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Settings;
using System.Text.Json;

namespace BelviLix.AutoDesign.Common.Services.Settings
{
    public class SettingsService : ISettingsService
    {
    }
}
