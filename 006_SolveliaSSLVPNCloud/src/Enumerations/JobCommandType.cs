/*
 * Lower-case job command names, with an unknown member, numbered from zero in the order declared.
 */
namespace Solvelia.SSLVPN.Cloud.Enumerations;

public enum JobCommandType
{
    get,
    set,
    diagnose,
    start,
    stop,
    remove,
    edit,
    add,
    state,
    livelog,
    logs,
    info,
    unknown,
    unenroll,
    action,
    resetpin
}
