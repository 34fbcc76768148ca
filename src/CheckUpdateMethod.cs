/*
 * Defines a two-valued enum for how update checking runs: automatic or manual.
 */
namespace LiveUpdate
{
    public enum CheckUpdateMethod { cumAuto, cumManual }
}
