/*
 * Where a bundle file is read from, as bit flags below 16 (GroupVer packs it with needUpdate as
 * state + 16): the installed StreamingAssets copy, the downloaded cache copy, or the server.
 */
using System;

namespace Fenvitec
{
    [Flags]
    public enum ResState
    {
        USE_LOCAL = 1,
        USE_DOWNLOADED = 2,
        USE_REMOTE = 4,
    }
}
