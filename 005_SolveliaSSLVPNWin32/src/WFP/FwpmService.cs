/*
 * Uses the Windows Filtering Platform to control outbound DNS connections (remote port 53) for the
 * running executable and for chosen network interfaces. Initialize resolves this process's app ID,
 * opens a dynamic engine session and makes sure the shared sublayer exists; the filter methods
 * need that handle and app ID, so it must run first. Each filter builder reuses one FWPM_FILTER0
 * and a two-slot condition array, adds an IPv4 filter, switches the layer key and adds the IPv6
 * twin, and returns both IDs. Those IDs are kept in a list for the initial filters and in a
 * dictionary keyed by interface LUID, and the removal methods use them before the engine is
 * closed.
 */
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Extensions.Logging;

using Solvelia.SSLVPN.Win32.Enums;
using Solvelia.SSLVPN.Win32.Exceptions;
using Solvelia.SSLVPN.Win32.NativeMethods;
using Solvelia.SSLVPN.Win32.Structs;

#pragma warning disable SYSLIB1054 // Verwenden Sie ""System.Runtime.InteropServices.LibraryImportAttribute"", um den Marshallingcode für P/Invoke-Methoden zur Kompilierungszeit zu generieren

namespace Solvelia.SSLVPN.Win32.WFP {
    /// <summary>
    /// All state lives in the engine handle, the app ID pointer and the two ID collections, so one
    /// instance belongs to one engine session.
    /// </summary>
    internal class FwpmService(Microsoft.Extensions.Logging.ILogger logger) : IFwpmService {
        private readonly Microsoft.Extensions.Logging.ILogger _logger = logger;
        /// <summary>
        /// Tested with FLAGS_ALL_SET to match loopback connects and with FLAGS_NONE_SET to match
        /// all others.
        /// </summary>
        private const uint FWP_CONDITION_FLAG_IS_LOOPBACK = 0x00000001;
        private const uint FWP_E_FILTER_NOT_FOUND = 0x80320003;

        /// <summary>
        /// Authentication service passed to FwpmEngineOpen0.
        /// </summary>
        private const UInt32 RPC_C_AUTHN_WINNT = 10;
        /// <summary>
        /// In a dynamic session, every object added is deleted by the engine when the session's
        /// handle is closed.
        /// </summary>
        private const uint FWPM_SESSION_FLAG_DYNAMIC = 0x00000001;
        /// <summary>
        /// AddSublayer accepts this result as success.
        /// </summary>
        private const uint FWP_E_ALREADY_EXISTS = 0x80320009;

        /// <summary>
        /// Display name given to the sublayer and to every filter.
        /// </summary>
        private const string FWP_NAME = "SolveliaVPNClient";

        /// <summary>
        /// Zero means no open session, which EngineIsActive reports and AddSublayer checks.
        /// </summary>
        private nint _engineHandle = IntPtr.Zero;
        /// <summary>
        /// Set by FwpmGetAppIdFromFileName0 in Initialize; ClientBlob reads the app ID blob through
        /// it.
        /// </summary>
        private nint _clientBlobPtr = IntPtr.Zero;
        /// <summary>
        /// After InitializeBlockFilters it holds six IDs: three filter kinds, each as an IPv4 and
        /// an IPv6 filter.
        /// </summary>
        private readonly List<UInt64> _initialFilterIds = [];
        /// <summary>
        /// Maps an interface LUID to the IPv4 and IPv6 filter IDs added for it by AddBlockFilter.
        /// </summary>
        private readonly Dictionary<UInt64, IEnumerable<UInt64>> _interfaceFilterIds = [];

        /// <summary>
        /// Reads the blob anew from unmanaged memory on every access; before Initialize it gives an
        /// empty blob.
        /// </summary>
        private FWP_BYTE_BLOB ClientBlob {
            get {
                return PtrToByteBlob();
            }
        }
        private List<UInt64> InitialFilterIds { get { return _initialFilterIds; } }
        private Dictionary<UInt64, IEnumerable<UInt64>> InterfaceFilterIds { get { return _interfaceFilterIds; } }
        /// <summary>
        /// True from a successful Initialize until CloseEngine runs, even if closing fails.
        /// </summary>
        public bool EngineIsActive { get { return _engineHandle != IntPtr.Zero; } }

        /// <summary>
        /// Any exception while reading the structure yields a default blob instead of propagating.
        /// </summary>
        private FWP_BYTE_BLOB PtrToByteBlob() {
            try {
                return (FWP_BYTE_BLOB)Marshal.PtrToStructure(_clientBlobPtr, typeof(FWP_BYTE_BLOB))!;
            } catch (System.Exception) {
                return new FWP_BYTE_BLOB();
            }
        }

        /// <summary>
        /// Takes the handle as a parameter but always resets the _engineHandle field, so the field
        /// reads zero afterwards whether or not the close succeeded.
        /// </summary>
        private void CloseEngine(IntPtr intPtr) {
            if (intPtr == IntPtr.Zero) {
                return;
            }

            var response = FwpmMethods.FwpmEngineClose0(intPtr);

            if (response != 0) {
                _engineHandle = IntPtr.Zero;
                throw new FwpmException(response, nameof(CloseEngine), "Engine cloud not be closed.");
            }

            _engineHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Registers the sublayer that every filter in this class uses; weight 0x100 sets its order
        /// against other sublayers.
        /// </summary>
        private void AddSublayer() {
            if (_engineHandle == IntPtr.Zero) {
                throw new InvalidOperationException("Engine handle is not initialized. Call Initialize() first.");
            }

            FWPM_SUBLAYER0 subLayer = new();

            using IntPtrs intPtrs = new();
            // The same key is looked up by CheckSublayerExists and ValidateSublayerReadiness and
            // set on each filter by PrepareFwpmFilter.
            subLayer.subLayerKey = FWPMLayer.VPN_DNS_SUBLAYER;
            subLayer.displayData.name = intPtrs.StringToHGlobalUni(FWP_NAME);
            subLayer.displayData.description = intPtrs.StringToHGlobalUni(FWP_NAME);
            subLayer.flags = 0;
            subLayer.weight = 0x100;

            _logger?.LogInformation("Adding sublayer with key: {SubLayerKey}", FWPMLayer.VPN_DNS_SUBLAYER);
            var response = FwpmMethods.FwpmSubLayerAdd0(_engineHandle, ref subLayer, IntPtr.Zero);
            _logger?.LogInformation("FwpmSubLayerAdd0 returned error code: 0x{ErrorCode:X}", response);

            // Accepting the already-exists code means a sublayer created after CheckSublayerExists
            // returned false does not make Initialize fail.
            if (response == 0 || response == FWP_E_ALREADY_EXISTS) {
                _logger?.LogInformation("Sublayer added successfully or already exists");
                return;
            }

            throw new FwpmException(response, nameof(AddSublayer), "Failed to add sublayer.");
        }

        /// <summary>
        /// Builds an app ID equality condition from the blob returned for this executable, so the
        /// filter matches only this process.
        /// </summary>
        private static void PrepareMatchConditions(ref FWPM_FILTER_CONDITION0 matchConditions, FWP_BYTE_BLOB clientBlob) {
            matchConditions.fieldKey = FWPMLayer.FWPM_CONDITION_ALE_APP_ID;
            matchConditions.matchType = FWP_MATCH_TYPE.FWP_MATCH_EQUAL;
            matchConditions.conditionValue.type = FWP_DATA_TYPE.FWP_BYTE_BLOB_TYPE;
            // The union holds a pointer to an FWP_BYTE_BLOB, so the blob structure is copied into
            // newly allocated unmanaged memory.
            matchConditions.conditionValue.unionContext.byteBlob = Marshal.AllocHGlobal(Marshal.SizeOf(clientBlob));
            Marshal.StructureToPtr(clientBlob, matchConditions.conditionValue.unionContext.byteBlob, false);
        }

        /// <summary>
        /// Matches connections whose remote port equals 53, the DNS port.
        /// </summary>
        private static void PreparePort53Conditions(ref FWPM_FILTER_CONDITION0 matchPort53Conditions) {
            matchPort53Conditions.fieldKey = FWPMLayer.FWPM_CONDITION_IP_REMOTE_PORT;
            matchPort53Conditions.matchType = FWP_MATCH_TYPE.FWP_MATCH_EQUAL;
            matchPort53Conditions.conditionValue.type = FWP_DATA_TYPE.FWP_UINT16;
            matchPort53Conditions.conditionValue.unionContext.uint16 = 53;
        }

        /// <summary>
        /// The FWP_UINT64 union member is a pointer, so the LUID is stored in its own 8-byte
        /// allocation; AddBlockFilter frees it after the filters are added.
        /// </summary>
        private static void PrepareInterfaceConditions(ref FWPM_FILTER_CONDITION0 matchInterfaceConditions, ulong luid) {
            var luidPtr = Marshal.AllocHGlobal(sizeof(ulong));
            // The unchecked cast keeps the full bit pattern of LUIDs above long.MaxValue.
            Marshal.WriteInt64(luidPtr, unchecked((long)luid));
            matchInterfaceConditions.fieldKey = FWPMLayer.FWPM_CONDITION_IP_LOCAL_INTERFACE;
            matchInterfaceConditions.matchType = FWP_MATCH_TYPE.FWP_MATCH_EQUAL;
            matchInterfaceConditions.conditionValue.type = FWP_DATA_TYPE.FWP_UINT64;
            matchInterfaceConditions.conditionValue.unionContext.uint64 = luidPtr;
        }

        /// <summary>
        /// Matches only connections where the loopback flag is set.
        /// </summary>
        private static void PrepareLoopbackConditions(ref FWPM_FILTER_CONDITION0 loopbackConditions) {
            loopbackConditions.fieldKey = FWPMLayer.FWPM_CONDITION_FLAGS;
            loopbackConditions.matchType = FWP_MATCH_TYPE.FWP_MATCH_FLAGS_ALL_SET;
            loopbackConditions.conditionValue.type = FWP_DATA_TYPE.FWP_UINT32;
            loopbackConditions.conditionValue.unionContext.uint32 = FWP_CONDITION_FLAG_IS_LOOPBACK;
        }

        /// <summary>
        /// Matches only connections where the loopback flag is clear, the opposite of
        /// PrepareLoopbackConditions.
        /// </summary>
        private static void PrepareNotLoopbackConditions(ref FWPM_FILTER_CONDITION0 noLoopbackConditions) {
            noLoopbackConditions.fieldKey = FWPMLayer.FWPM_CONDITION_FLAGS;
            noLoopbackConditions.matchType = FWP_MATCH_TYPE.FWP_MATCH_FLAGS_NONE_SET;
            noLoopbackConditions.conditionValue.type = FWP_DATA_TYPE.FWP_UINT32;
            noLoopbackConditions.conditionValue.unionContext.uint32 = FWP_CONDITION_FLAG_IS_LOOPBACK;
        }

        /// <summary>
        /// Sets the fields shared by all filters; later builders change layer, action and weight on
        /// the same struct, so the values set here persist only until they are overwritten.
        /// </summary>
        private static void PrepareFwpmFilter(ref FWPM_FILTER0 filter, ref FWPM_FILTER_CONDITION0[] conditions) {
            filter.subLayerKey = FWPMLayer.VPN_DNS_SUBLAYER;
            filter.displayData.name = Marshal.StringToHGlobalUni(FWP_NAME);
            filter.weight.type = FWP_DATA_TYPE.FWP_UINT8;
            // Weight 15 is used by the client permit filter; the interface permit filter sets 14
            // and the block filters leave the weight empty.
            filter.weight.unionContext.uint8 = 15;
        }

        /// <summary>
        /// Copies the managed condition array into one contiguous unmanaged block, the layout
        /// filterCondition points to.
        /// </summary>
        private static void AssignFilterConditions(ref FWPM_FILTER0 filter, ref FWPM_FILTER_CONDITION0[] conditions, out IntPtr allocatedPtr) {
            if (conditions == null || conditions.Length == 0) {
                throw new ArgumentException("Conditions array must not be null or empty.", nameof(conditions));
            }

            // Size of one condition; element i is written at offset i times this value.
            var totalSize = Marshal.SizeOf<FWPM_FILTER_CONDITION0>();
            allocatedPtr = Marshal.AllocHGlobal(totalSize * conditions.Length);

            for (int i = 0; i < conditions.Length; i++) {
                var offsetPtr = IntPtr.Add(allocatedPtr, i * totalSize);
                Marshal.StructureToPtr(conditions[i], offsetPtr, false);
            }

            // The count always becomes the full array length, replacing any numFilterConditions
            // value set earlier by the caller.
            filter.numFilterConditions = (uint)conditions.Length;
            filter.filterCondition = allocatedPtr;
        }

        /// <summary>
        /// Permits this process's connects, normally only to port 53, at both ALE connect layers;
        /// it returns the IPv4 ID first, then the IPv6 ID.
        /// </summary>
        private List<UInt64> PermitClientFilter(
            ref FWPM_FILTER0 filter,
            ref FWPM_FILTER_CONDITION0[] conditions,
            FWPM_FILTER_CONDITION0 matchCondition,
            FWPM_FILTER_CONDITION0 port53Condition,
            bool dnsOnly = true) {
            var filterIds = new List<UInt64>();

            // InitializeBlockFilters calls this first, so the filter still carries weight 15 from
            // PrepareFwpmFilter.
            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V4;
            filter.action.type = FWP_ACTION_TYPE.FWP_ACTION_PERMIT;
            // With dnsOnly false only slot 0 is written here, and slot 1 keeps whatever the array
            // already held.
            filter.numFilterConditions = 1;

            conditions[0] = matchCondition;
            if (dnsOnly) {
                filter.numFilterConditions = 2;
                conditions[1] = port53Condition;
            }

            using IntPtrs intPtrs = new();
            // The unmanaged condition block is tracked by intPtrs and freed when the method
            // returns.
            AssignFilterConditions(ref filter, ref conditions, out IntPtr allocatedPtr);
            intPtrs.AddToList(ref allocatedPtr);

            var logMessage = new StringBuilder()
                .AppendLine("\n Permit Client Filter")
                .AppendLine($"LayerKey: {filter.layerKey}\n")
                .AppendLine($"ActionType: {filter.action.type}\n")
                .AppendLine($"NumConditions: {filter.numFilterConditions}\n")
                .AppendLine($"DnsOnly: {dnsOnly}\n")
                .AppendLine($"MatchCondition FieldKey: {matchCondition.fieldKey}\n")
                .AppendLine($"MatchType: {matchCondition.matchType}\n")
                .AppendLine($"Port53Condition FieldKey: {port53Condition.fieldKey}\n")
                .AppendLine($"Port53MatchType: {port53Condition.matchType}\n")
                .AppendLine($"Port53Value: {port53Condition.conditionValue.unionContext.uint16}").ToString();
            _logger?.LogInformation("{Message}", logMessage);

            // The struct is passed by reference and read by the engine during this call.
            var response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out ulong filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(PermitClientFilter), "Ipv4 filter could not be added.");
            }

            filterIds.Add(filterId);

            // Only the layer key changes, so the IPv6 filter has the same action, weight and
            // conditions as the IPv4 one.
            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V6;
            response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(PermitClientFilter), "Ipv6 filter could not be added.");
            }

            filterIds.Add(filterId);

            return filterIds;
        }

        /// <summary>
        /// Blocks connects for any app matching the given condition, which InitializeBlockFilters
        /// sets to the not-loopback flag test plus port 53.
        /// </summary>
        private List<UInt64> BlockPort53ExceptLoopbackFilter(
            ref FWPM_FILTER0 filter,
            ref FWPM_FILTER_CONDITION0[] conditions,
            FWPM_FILTER_CONDITION0 matchCondition,
            FWPM_FILTER_CONDITION0 port53Condition,
            bool dnsOnly = true) {
            var filterIds = new List<UInt64>();

            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V4;
            filter.action.type = FWP_ACTION_TYPE.FWP_ACTION_BLOCK;
            // An empty weight leaves weight assignment to the filter engine; this also changes the
            // shared struct for every later builder.
            filter.weight.type = FWP_DATA_TYPE.FWP_EMPTY;
            filter.numFilterConditions = 1;

            conditions[0] = matchCondition;

            if (dnsOnly) {
                filter.numFilterConditions = 2;
                conditions[1] = port53Condition;
            }

            using IntPtrs intPtrs = new();
            AssignFilterConditions(ref filter, ref conditions, out IntPtr allocatedPtr);
            intPtrs.AddToList(ref allocatedPtr);

            var response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out ulong filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(BlockPort53ExceptLoopbackFilter), "Ipv4 filter could not be added.");
            }

            filterIds.Add(filterId);

            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V6;
            response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(BlockPort53ExceptLoopbackFilter), "Ipv6 filter could not be added.");
            }

            filterIds.Add(filterId);

            return filterIds;
        }

        /// <summary>
        /// Permits port 53 connects out of one local interface, using the condition built by
        /// PrepareInterfaceConditions.
        /// </summary>
        private List<UInt64> PertmiInterfaceFilter(
            ref FWPM_FILTER0 filter,
            ref FWPM_FILTER_CONDITION0[] conditions,
            FWPM_FILTER_CONDITION0 matchCondition,
            FWPM_FILTER_CONDITION0 port53Condition,
            bool dnsOnly = true) {
            var filterIds = new List<UInt64>();

            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V4;
            filter.action.type = FWP_ACTION_TYPE.FWP_ACTION_PERMIT;
            filter.weight.type = FWP_DATA_TYPE.FWP_UINT8;
            // Weight 14 places this permit just below the client permit filter's weight of 15.
            filter.weight.unionContext.uint8 = 14;
            filter.numFilterConditions = 1;

            conditions[0] = matchCondition;

            if (dnsOnly) {
                filter.numFilterConditions = 2;
                conditions[1] = port53Condition;
            }

            using IntPtrs intPtrs = new();
            AssignFilterConditions(ref filter, ref conditions, out IntPtr allocatedPtr);
            intPtrs.AddToList(ref allocatedPtr);

            var response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out ulong filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(PertmiInterfaceFilter), "Ipv4 filter could not be added.");
            }

            filterIds.Add(filterId);

            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V6;
            response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(PertmiInterfaceFilter), "Ipv6 filter could not be added.");
            }

            filterIds.Add(filterId);

            return filterIds;
        }

        /// <summary>
        /// Always uses both conditions; InitializeBlockFilters passes the loopback flag test and
        /// port 53, with no app condition, so it matches loopback DNS connects from any process.
        /// </summary>
        private List<ulong> BlockDnsRequestToLoopbackFromOtherAppsFilter(
            ref FWPM_FILTER0 filter,
            ref FWPM_FILTER_CONDITION0[] conditions,
            FWPM_FILTER_CONDITION0 matchCondition,
            FWPM_FILTER_CONDITION0 port53Condition) {
            var filterIds = new List<UInt64>();

            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V4;
            filter.action.type = FWP_ACTION_TYPE.FWP_ACTION_BLOCK;
            filter.weight.type = FWP_DATA_TYPE.FWP_EMPTY;
            // No dnsOnly option here, so two conditions are always set.
            filter.numFilterConditions = 2;

            conditions[0] = matchCondition;
            conditions[1] = port53Condition;

            using IntPtrs intPtrs = new();
            AssignFilterConditions(ref filter, ref conditions, out IntPtr allocatedPtr);
            intPtrs.AddToList(ref allocatedPtr);

            var response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out ulong filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(BlockDnsRequestToLoopbackFromOtherAppsFilter), "Ipv4 filter could not be added.");
            }

            filterIds.Add(filterId);

            filter.layerKey = FWPMLayer.FWPM_LAYER_ALE_AUTH_CONNECT_V6;
            response = FwpmMethods.FwpmFilterAdd0(_engineHandle, ref filter, IntPtr.Zero, out filterId);

            if (response != 0) {
                intPtrs.Dispose();
                throw new FwpmException(response, nameof(BlockDnsRequestToLoopbackFromOtherAppsFilter), "Ipv6 filter could not be added.");
            }

            filterIds.Add(filterId);

            return filterIds;
        }

        /// <summary>
        /// Any failed lookup, not only a missing key, returns false and leads Initialize to try
        /// AddSublayer.
        /// </summary>
        private bool CheckSublayerExists() {
            using IntPtrs intPtrs = new();
            var sublayerKeyPtr = intPtrs.StructToPtr(FWPMLayer.VPN_DNS_SUBLAYER);
            var response = FwpmMethods.FwpmSubLayerGetByKey0(_engineHandle, sublayerKeyPtr, out IntPtr subLayerPtr);

            if (response == 0) {
                _logger?.LogInformation("InitializeSublayer, using exiting fwpm sublayer");
                // The sublayer is only checked for existence, so the engine's copy is released at
                // once.
                FwpmMethods.FwpmFreeMemory0(ref subLayerPtr);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Tries the lookup up to three times, sleeping one second between attempts, so at most two
        /// seconds are spent sleeping before it returns false.
        /// </summary>
        private bool ValidateSublayerReadiness() {
            using IntPtrs intPtrs = new();
            var sublayerKeyPtr = intPtrs.StructToPtr(FWPMLayer.VPN_DNS_SUBLAYER);
            const int maxRetries = 3;
            const int retryDelayMs = 1000;

            for (int retry = 0; retry < maxRetries; retry++) {
                var response = FwpmMethods.FwpmSubLayerGetByKey0(_engineHandle, sublayerKeyPtr, out IntPtr subLayerPtr);

                if (response == 0) {
                    FwpmMethods.FwpmFreeMemory0(ref subLayerPtr);
                    _logger?.LogInformation("Sublayer validation successful on attempt {Attempt}", retry + 1);
                    return true;
                }

                _logger?.LogWarning("Sublayer validation failed on attempt {Attempt}/{MaxRetries}, error: 0x{ErrorCode:X}",
                    retry + 1, maxRetries, response);

                // No sleep after the last attempt, since the loop ends there.
                if (retry < maxRetries - 1) {
                    Thread.Sleep(retryDelayMs);
                }
            }

            return false;
        }

        /// <summary>
        /// Order matters: the app ID must exist before the match condition is built, and the engine
        /// must be open before the sublayer calls.
        /// </summary>
        public void Initialize() {
            var dirPath = new StringBuilder(Environment.ProcessPath);
            using IntPtrs intPtrs = new();
            var clientPathPtr = intPtrs.StringToHGlobalUni(dirPath.ToString());
            // Resolves the app ID blob for this process's executable path; the returned pointer is
            // kept in _clientBlobPtr for ClientBlob.
            var response = FwpmMethods.FwpmGetAppIdFromFileName0(clientPathPtr, out _clientBlobPtr);

            if (response != 0) {
                throw new FwpmException(response, nameof(Initialize), "Failed get app ID, error code.");
            }

            // Cleared before opening so a failed open leaves EngineIsActive false.
            _engineHandle = IntPtr.Zero;
            // A dynamic session lets the engine remove this session's filters and sublayer when
            // the handle is closed.
            var session = new FWPM_SESSION0 { flags = FWPM_SESSION_FLAG_DYNAMIC };

            var sessionPtr = intPtrs.StructToPtr(session);
            response = FwpmMethods.FwpmEngineOpen0(IntPtr.Zero, RPC_C_AUTHN_WINNT, IntPtr.Zero, sessionPtr, out _engineHandle);

            if (response != 0) {
                throw new FwpmException(response, nameof(Initialize), "Failed to open fwpm engine.");
            }

            // When the lookup succeeds the existing sublayer is reused and AddSublayer is skipped.
            if (!CheckSublayerExists()) {
                AddSublayer();
            }

            // A sublayer that still cannot be read after retries stops Initialize before any
            // filter is added.
            if (!ValidateSublayerReadiness()) {
                throw new FwpmException(0x8032_0001, nameof(Initialize), "Sublayer is not ready for filter operations.");
            }
        }

        /// <summary>
        /// Adds three kinds of filters, each for IPv4 and IPv6, and records all six IDs in
        /// InitialFilterIds.
        /// </summary>
        public void InitializeBlockFilters() {
            FWPM_FILTER0 filter = new();
            FWPM_FILTER_CONDITION0[] conditions = new FWPM_FILTER_CONDITION0[2];
            FWPM_FILTER_CONDITION0 port53Conditions = new();
            FWPM_FILTER_CONDITION0 matchConditions = new();
            FWPM_FILTER_CONDITION0 loopbackConditions = new();
            FWPM_FILTER_CONDITION0 noLoopbackConditions = new();

            // ClientBlob reads the app ID stored by Initialize, so this must run after it.
            PrepareMatchConditions(ref matchConditions, ClientBlob);
            PreparePort53Conditions(ref port53Conditions);
            PrepareLoopbackConditions(ref loopbackConditions);
            PrepareNotLoopbackConditions(ref noLoopbackConditions);
            // Must run before the builders because they rely on its sublayer key and display name
            // on the shared struct.
            PrepareFwpmFilter(ref filter, ref conditions);

            // Runs first so the client permit filter gets the weight 15 set by PrepareFwpmFilter
            // before the block builders clear it.
            var filtersIds = PermitClientFilter(ref filter, ref conditions, matchConditions, port53Conditions);

            InitialFilterIds.AddRange(filtersIds);

            // Port 53 connects that are not loopback get blocked for all processes.
            filtersIds = BlockPort53ExceptLoopbackFilter(ref filter, ref conditions, noLoopbackConditions, port53Conditions);

            InitialFilterIds.AddRange(filtersIds);

            // Loopback port 53 connects get blocked for all processes.
            filtersIds = BlockDnsRequestToLoopbackFromOtherAppsFilter(
                ref filter,
                ref conditions,
                loopbackConditions,
                port53Conditions);

            InitialFilterIds.AddRange(filtersIds);
        }

        /// <summary>
        /// Permits DNS connects through one interface given by its LUID and records the two new
        /// filter IDs under that LUID.
        /// </summary>
        public void AddBlockFilter(ulong luidValue) {
            FWPM_FILTER0 filter = new();
            FWPM_FILTER_CONDITION0[] conditions = new FWPM_FILTER_CONDITION0[2];
            FWPM_FILTER_CONDITION0 port53Conditions = new();
            FWPM_FILTER_CONDITION0 interfaceConditions = new();

            PreparePort53Conditions(ref port53Conditions);
            PrepareInterfaceConditions(ref interfaceConditions, luidValue);
            // The interface filter sets its own weight of 14, replacing the 15 applied here.
            PrepareFwpmFilter(ref filter, ref conditions);

            var filtersIds = PertmiInterfaceFilter(ref filter, ref conditions, interfaceConditions, port53Conditions);
            // The engine has read the LUID during the add calls, so its 8-byte buffer is released
            // here.
            Marshal.FreeHGlobal(interfaceConditions.conditionValue.unionContext.uint64);

            // Dictionary.Add throws ArgumentException if this LUID is already recorded, so each
            // interface is expected once until RemoveBlockFilter removes it.
            InterfaceFilterIds.Add(luidValue, filtersIds);
        }

        /// <summary>
        /// An unknown LUID throws FwpmException with the filter-not-found code and deletes nothing.
        /// </summary>
        public void RemoveBlockFilter(ulong luidValue) {
            if (!InterfaceFilterIds.TryGetValue(luidValue, out var filterIds)) {
                throw new FwpmException(FWP_E_FILTER_NOT_FOUND, nameof(RemoveBlockFilter), "Interface filter was not found.");
            }

            // Delete results are only logged, so the entry is removed from the dictionary even if
            // a delete failed.
            foreach (var id in filterIds) {
                var response = FwpmMethods.FwpmFilterDeleteById0(_engineHandle, id);
                _logger?.LogInformation("Filter with id {id} was deleted with code: 0x{erroCode:X}", id, response);
            }

            InterfaceFilterIds.Remove(luidValue);
        }

        /// <summary>
        /// Deletes the initial filters by ID, forgets all recorded IDs and closes the engine, which
        /// ends the dynamic session.
        /// </summary>
        public void RemoveAllBlockFilters() {

            // Iterates over a copy because items are removed from InitialFilterIds inside the
            // loop, which would break enumeration of the list itself.
            var initialFilterIds = new List<ulong>(InitialFilterIds);

            foreach (var id in initialFilterIds) {
                var response = FwpmMethods.FwpmFilterDeleteById0(_engineHandle, id);
                _logger?.LogInformation("Filter with id {id} was deleted with code: 0x{erroCode:X}", id, response);
                InitialFilterIds.Remove(id);
            }

            InitialFilterIds.Clear();
            initialFilterIds.Clear();

            // Interface filters are not deleted one by one; they belong to the dynamic session
            // that CloseEngine ends.
            InterfaceFilterIds.Clear();

            // After this EngineIsActive is false and Initialize must run again before any filter
            // can be added.
            CloseEngine(_engineHandle);
        }
    }
}
