/*
 * Holds the kit-cut state in static fields, so every window in the process shares one copy. Each
 * setter overwrites its field and each getter returns it as is, with no check for null or blanks.
 * The defaults start as "" and the lists start empty until something sets them. Products() and
 * Materials() return the live lists, so adding to a returned list changes the shared state without
 * calling a setter.
 */
using System.Collections.Generic;

namespace Brarenix.DraneVel.OEM
{
    /// <summary>
    /// The kit-cut settings shared by KitCutWindow and KitCutDefaultsWindow. The defaults are the
    /// [DEFAULTS] keys of kitcut.ini (I_BOX_PRT, I_CR_PRT, I_CSLOC, I_PBIN, I_PSLOC, MEI_P,
    /// DEFAULT_P_QUANTITY, MEI_M, SAP_SERVER); the delivery number and the product and material
    /// rows belong to the post being built. Each value has a setter X(value) and a getter X().
    /// </summary>
    public static class KitCutParams
    {
        private static string default_i_box_prt = "";
        private static string default_i_cr_prt = "";
        private static string default_i_csloc = "";
        private static string default_i_pbin = "";
        private static string default_i_psloc = "";
        private static string default_unit_of_measurement_product = "";
        /// <summary>
        /// This is kept as text, and KitCutProduct.is_valid compares a row's quantity to it
        /// exactly, untrimmed. With a default of "1", a row with no part number, quantity "1" and a
        /// blank unit is "empty". With quantity "1.0" the same row is "empty-part_number".
        /// </summary>
        private static string default_prod_quantity = "";
        /// <summary>
        /// KitCutMaterial.is_valid treats a row with no roll and no size as "empty" when its unit
        /// equals this value. Changing MEI_M therefore changes which untouched material rows the
        /// post skips.
        /// </summary>
        private static string default_unit_of_measurement_material = "";
        private static string default_sap_server = "";
        private static string delivery_number = "";
        private static List<KitCutProduct> products = new List<KitCutProduct>();
        private static List<KitCutMaterial> materials = new List<KitCutMaterial>();

        public static void Default_i_box_prt(string value) { default_i_box_prt = value; }
        public static string Default_i_box_prt() { return default_i_box_prt; }

        public static void Default_i_cr_prt(string value) { default_i_cr_prt = value; }
        public static string Default_i_cr_prt() { return default_i_cr_prt; }

        public static void Default_i_csloc(string value) { default_i_csloc = value; }
        public static string Default_i_csloc() { return default_i_csloc; }

        public static void Default_i_pbin(string value) { default_i_pbin = value; }
        public static string Default_i_pbin() { return default_i_pbin; }

        public static void Default_i_psloc(string value) { default_i_psloc = value; }
        public static string Default_i_psloc() { return default_i_psloc; }

        public static void Default_unit_of_measurement_product(string value) { default_unit_of_measurement_product = value; }
        public static string Default_unit_of_measurement_product() { return default_unit_of_measurement_product; }

        public static void Default_prod_quantity(string value) { default_prod_quantity = value; }
        public static string Default_prod_quantity() { return default_prod_quantity; }

        public static void Default_unit_of_measurement_material(string value) { default_unit_of_measurement_material = value; }
        public static string Default_unit_of_measurement_material() { return default_unit_of_measurement_material; }

        public static void Default_sap_server(string value) { default_sap_server = value; }
        public static string Default_sap_server() { return default_sap_server; }

        public static void Delivery_number(string value) { delivery_number = value; }
        public static string Delivery_number() { return delivery_number; }

        /// <summary>
        /// Replaces the shared list reference, so a list obtained earlier from Products() is no
        /// longer the one other callers see.
        /// </summary>
        public static void Products(List<KitCutProduct> value) { products = value; }
        public static List<KitCutProduct> Products() { return products; }

        public static void Materials(List<KitCutMaterial> value) { materials = value; }
        public static List<KitCutMaterial> Materials() { return materials; }
    }
}
