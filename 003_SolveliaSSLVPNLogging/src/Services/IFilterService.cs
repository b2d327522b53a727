/*
 * Turns stored log entries into formatted entries and exposes the source tag and Match text it
 * uses.
 */
using Solvelia.SSLVPN.Logging.DTOs;
using Solvelia.SSLVPN.Logging.Enumerations;
using System;
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Logging.Services;

public interface IFilterService : IDisposable
{
    LogTag FilterSource { get; }
    string Match { get; }
    void Initialize();
    IEnumerable<FormattedLogDTO> Filter(IEnumerable<LogDTO> currentLogList);
}
