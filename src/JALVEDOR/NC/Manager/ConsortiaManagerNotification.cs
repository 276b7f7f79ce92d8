/*
 * Notification keys for consortia features: creating, joining, CHATBRO, ranking, proclamation,
 * editing, membership, buffer info and buffer purchase, voting and vote info, and boss info and
 * boss entry. Twelve request keys each pair with a response key.
 * CONSORTIA_RESPONSE_CONSORTIACHATBRO is the one response with no matching request, which gives 25
 * keys in all. Every key is documented as carrying no parameter (param0: void), so posting the key
 * alone is the whole notification as far as these constants describe.
 */
using JALVEDOR.NC.Manager;

namespace JALVEDOR.NC.Manager
{
    /// <summary>
    /// Unlike the context key classes, this one carries no NotificationKeyContainerAttribute. A
    /// listener that pairs a request with its response must match by constant, not by a name
    /// pattern: three responses (create, join and CHATBRO) use RESPONSE_, while the other ten use
    /// RESPONSEP_ in both the constant name and the string.
    /// </summary>
    public static class ConsortiaManagerNotification
    {
        #region Contants
        /// <summary>
        /// Each key is this text followed by the constant's own name, so renaming a constant
        /// without changing its string, or the reverse, breaks that correspondence; keep both in
        /// step. For example, CONSORTIA_REQUEST_CONSORTIAVOTE is a leading substring of
        /// CONSORTIA_REQUEST_CONSORTIAVOTEINFO, and CONSORTIABUYBUFFER of CONSORTIABUYBUFFERINFO. A
        /// starts-with test on key text would therefore treat the longer key as matching the
        /// shorter one, while exact equality keeps them apart.
        /// </summary>
        private const string PREFIX = "JALVEDOR.NC.Manager.Consortia.";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CREATECONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CREATECONSORTIA";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSE_CREATECONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSE_CREATECONSORTIA";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_JOINCONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_JOINCONSORTIA";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSE_JOINCONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSE_JOINCONSORTIA";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSE_CONSORTIACHATBRO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSE_CONSORTIACHATBRO";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_RANKCONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_RANKCONSORTIA";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_RANKCONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_RANKCONSORTIA";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIAPROCLAIM = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIAPROCLAIM";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIAPROCLAIM = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAPROCLAIM";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_EDITCONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_EDITCONSORTIA";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_EDITCONSORTIA = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_EDITCONSORTIA";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIAMEMBER = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIAMEMBER";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIAMEMBER = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAMEMBER";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIABUYBUFFERINFO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIABUYBUFFERINFO";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIABUYBUFFERINFO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIABUYBUFFERINFO";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIABUYBUFFER = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIABUYBUFFER";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIABUYBUFFER = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIABUYBUFFER";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIAVOTE = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIAVOTE";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIAVOTE = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAVOTE";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIAVOTEINFO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIAVOTEINFO";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIAVOTEINFO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAVOTEINFO";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_CONSORTIABOSSINFO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_CONSORTIABOSSINFO";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_CONSORTIABOSSINFO = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIABOSSINFO";
        /**
         * request
         * param0: void
        */
        public const string CONSORTIA_REQUEST_ENTERCONSORTIABOSS = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_REQUEST_ENTERCONSORTIABOSS";
        /**
         * response
         * param0: void
        */
        public const string CONSORTIA_RESPONSEP_ENTERCONSORTIABOSS = "JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_ENTERCONSORTIABOSS";
        #endregion
    }
}
