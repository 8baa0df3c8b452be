namespace Alnotor.Requirements.Multilang {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MultiLang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MultiLang() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.Requirements.MultiLang", typeof(MultiLang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string _AkOaeg_181 {
            get {
                return ResourceManager.GetString("_AkOaeg-181", resourceCulture);
            }
        }
        
        public static string _AkOc2g_185 {
            get {
                return ResourceManager.GetString("_AkOc2g-185", resourceCulture);
            }
        }
        
        public static string _AkOciw_183 {
            get {
                return ResourceManager.GetString("_AkOciw-183", resourceCulture);
            }
        }
        
        public static string _AkOcvw_184 {
            get {
                return ResourceManager.GetString("_AkOcvw-184", resourceCulture);
            }
        }
        
        public static string _AmiW0g_207 {
            get {
                return ResourceManager.GetString("_AmiW0g-207", resourceCulture);
            }
        }
        
        public static string _AmiW2Q_208 {
            get {
                return ResourceManager.GetString("_AmiW2Q-208", resourceCulture);
            }
        }
        
        public static string _AmiW4A_209 {
            get {
                return ResourceManager.GetString("_AmiW4A-209", resourceCulture);
            }
        }
        
        public static string _AmiW8Q_210 {
            get {
                return ResourceManager.GetString("_AmiW8Q-210", resourceCulture);
            }
        }
        
        public static string _AmiW8w_211 {
            get {
                return ResourceManager.GetString("_AmiW8w-211", resourceCulture);
            }
        }
        
        public static string _ARv_7g_41 {
            get {
                return ResourceManager.GetString("_ARv_7g-41", resourceCulture);
            }
        }
        
        public static string _ARv_ag_28 {
            get {
                return ResourceManager.GetString("_ARv_ag-28", resourceCulture);
            }
        }
        
        public static string _ARv_dg_29 {
            get {
                return ResourceManager.GetString("_ARv_dg-29", resourceCulture);
            }
        }
        
        public static string _ARv_eg_30 {
            get {
                return ResourceManager.GetString("_ARv_eg-30", resourceCulture);
            }
        }
        
        public static string _ARv_fA_31 {
            get {
                return ResourceManager.GetString("_ARv_fA-31", resourceCulture);
            }
        }
        
        public static string _ARv_fA_32 {
            get {
                return ResourceManager.GetString("_ARv_fA-32", resourceCulture);
            }
        }
        
        public static string _ARv_fg_33 {
            get {
                return ResourceManager.GetString("_ARv_fg-33", resourceCulture);
            }
        }
        
        public static string _ARv_fw_34 {
            get {
                return ResourceManager.GetString("_ARv_fw-34", resourceCulture);
            }
        }
        
        public static string _ARv_gQ_35 {
            get {
                return ResourceManager.GetString("_ARv_gQ-35", resourceCulture);
            }
        }
        
        public static string _ARv_lQ_36 {
            get {
                return ResourceManager.GetString("_ARv_lQ-36", resourceCulture);
            }
        }
        
        public static string _ARv_nw_37 {
            get {
                return ResourceManager.GetString("_ARv_nw-37", resourceCulture);
            }
        }
        
        public static string _ARv_pA_38 {
            get {
                return ResourceManager.GetString("_ARv_pA-38", resourceCulture);
            }
        }
        
        public static string _ARv8_A_5 {
            get {
                return ResourceManager.GetString("_ARv8_A-5", resourceCulture);
            }
        }
        
        public static string _ARv8_g_6 {
            get {
                return ResourceManager.GetString("_ARv8_g-6", resourceCulture);
            }
        }
        
        public static string _ARv89g_2 {
            get {
                return ResourceManager.GetString("_ARv89g-2", resourceCulture);
            }
        }
        
        public static string _ARv8vg_1 {
            get {
                return ResourceManager.GetString("_ARv8vg-1", resourceCulture);
            }
        }
        
        public static string _ARv97A_8 {
            get {
                return ResourceManager.GetString("_ARv97A-8", resourceCulture);
            }
        }
        
        public static string _ARv99A_9 {
            get {
                return ResourceManager.GetString("_ARv99A-9", resourceCulture);
            }
        }
        
        public static string _ARwADQ_42 {
            get {
                return ResourceManager.GetString("_ARwADQ-42", resourceCulture);
            }
        }
        
        public static string _ARwAEg_43 {
            get {
                return ResourceManager.GetString("_ARwAEg-43", resourceCulture);
            }
        }
        
        public static string _ARwAFA_44 {
            get {
                return ResourceManager.GetString("_ARwAFA-44", resourceCulture);
            }
        }
        
        public static string _ARwAFw_45 {
            get {
                return ResourceManager.GetString("_ARwAFw-45", resourceCulture);
            }
        }
        
        public static string _ARwAsA_46 {
            get {
                return ResourceManager.GetString("_ARwAsA-46", resourceCulture);
            }
        }
        
        public static string _ARwBfw_63 {
            get {
                return ResourceManager.GetString("_ARwBfw-63", resourceCulture);
            }
        }
        
        public static string _ARwBFw_47 {
            get {
                return ResourceManager.GetString("_ARwBFw-47", resourceCulture);
            }
        }
        
        public static string _ARwBGA_48 {
            get {
                return ResourceManager.GetString("_ARwBGA-48", resourceCulture);
            }
        }
        
        public static string _ARwBGw_49 {
            get {
                return ResourceManager.GetString("_ARwBGw-49", resourceCulture);
            }
        }
        
        public static string _ARwBUQ_54 {
            get {
                return ResourceManager.GetString("_ARwBUQ-54", resourceCulture);
            }
        }
        
        public static string _ARwCDA_66 {
            get {
                return ResourceManager.GetString("_ARwCDA-66", resourceCulture);
            }
        }
        
        public static string _ARwCDg_67 {
            get {
                return ResourceManager.GetString("_ARwCDg-67", resourceCulture);
            }
        }
        
        public static string _ARwCGw_68 {
            get {
                return ResourceManager.GetString("_ARwCGw-68", resourceCulture);
            }
        }
        
        public static string _ARwCgw_73 {
            get {
                return ResourceManager.GetString("_ARwCgw-73", resourceCulture);
            }
        }
        
        public static string _ARwChw_74 {
            get {
                return ResourceManager.GetString("_ARwChw-74", resourceCulture);
            }
        }
        
        public static string _ARwCjw_75 {
            get {
                return ResourceManager.GetString("_ARwCjw-75", resourceCulture);
            }
        }
        
        public static string _ARwCOg_69 {
            get {
                return ResourceManager.GetString("_ARwCOg-69", resourceCulture);
            }
        }
        
        public static string _ARwCoQ_76 {
            get {
                return ResourceManager.GetString("_ARwCoQ-76", resourceCulture);
            }
        }
        
        public static string _ARwCrA_77 {
            get {
                return ResourceManager.GetString("_ARwCrA-77", resourceCulture);
            }
        }
        
        public static string _ARwCVA_70 {
            get {
                return ResourceManager.GetString("_ARwCVA-70", resourceCulture);
            }
        }
        
        public static string _ARwCyA_79 {
            get {
                return ResourceManager.GetString("_ARwCyA-79", resourceCulture);
            }
        }
        
        public static string _ARwCYg_71 {
            get {
                return ResourceManager.GetString("_ARwCYg-71", resourceCulture);
            }
        }
        
        public static string _ARwCZg_72 {
            get {
                return ResourceManager.GetString("_ARwCZg-72", resourceCulture);
            }
        }
        
        public static string _ARwG_g_84 {
            get {
                return ResourceManager.GetString("_ARwG_g-84", resourceCulture);
            }
        }
        
        public static string _ARwG6Q_83 {
            get {
                return ResourceManager.GetString("_ARwG6Q-83", resourceCulture);
            }
        }
        
        public static string _ARwGnA_80 {
            get {
                return ResourceManager.GetString("_ARwGnA-80", resourceCulture);
            }
        }
        
        public static string _ARwGoQ_81 {
            get {
                return ResourceManager.GetString("_ARwGoQ-81", resourceCulture);
            }
        }
        
        public static string _ARwGtw_82 {
            get {
                return ResourceManager.GetString("_ARwGtw-82", resourceCulture);
            }
        }
        
        public static string _ARwH1g_101 {
            get {
                return ResourceManager.GetString("_ARwH1g-101", resourceCulture);
            }
        }
        
        public static string _ARwH2A_102 {
            get {
                return ResourceManager.GetString("_ARwH2A-102", resourceCulture);
            }
        }
        
        public static string _ARwH4A_103 {
            get {
                return ResourceManager.GetString("_ARwH4A-103", resourceCulture);
            }
        }
        
        public static string _ARwH8A_104 {
            get {
                return ResourceManager.GetString("_ARwH8A-104", resourceCulture);
            }
        }
        
        public static string _ARwHCg_85 {
            get {
                return ResourceManager.GetString("_ARwHCg-85", resourceCulture);
            }
        }
        
        public static string _ARwHDA_86 {
            get {
                return ResourceManager.GetString("_ARwHDA-86", resourceCulture);
            }
        }
        
        public static string _ARwHmg_88 {
            get {
                return ResourceManager.GetString("_ARwHmg-88", resourceCulture);
            }
        }
        
        public static string _ARwHNg_87 {
            get {
                return ResourceManager.GetString("_ARwHNg-87", resourceCulture);
            }
        }
        
        public static string _ARwHpA_89 {
            get {
                return ResourceManager.GetString("_ARwHpA-89", resourceCulture);
            }
        }
        
        public static string _ARwHpw_90 {
            get {
                return ResourceManager.GetString("_ARwHpw-90", resourceCulture);
            }
        }
        
        public static string _ARwHqg_91 {
            get {
                return ResourceManager.GetString("_ARwHqg-91", resourceCulture);
            }
        }
        
        public static string _ARwHrQ_92 {
            get {
                return ResourceManager.GetString("_ARwHrQ-92", resourceCulture);
            }
        }
        
        public static string _ARwHrw_93 {
            get {
                return ResourceManager.GetString("_ARwHrw-93", resourceCulture);
            }
        }
        
        public static string _ARwHsQ_94 {
            get {
                return ResourceManager.GetString("_ARwHsQ-94", resourceCulture);
            }
        }
        
        public static string _ARwHtw_95 {
            get {
                return ResourceManager.GetString("_ARwHtw-95", resourceCulture);
            }
        }
        
        public static string _ARwHug_96 {
            get {
                return ResourceManager.GetString("_ARwHug-96", resourceCulture);
            }
        }
        
        public static string _ARwHvA_97 {
            get {
                return ResourceManager.GetString("_ARwHvA-97", resourceCulture);
            }
        }
        
        public static string _ARwHvg_98 {
            get {
                return ResourceManager.GetString("_ARwHvg-98", resourceCulture);
            }
        }
        
        public static string _ARwHwQ_99 {
            get {
                return ResourceManager.GetString("_ARwHwQ-99", resourceCulture);
            }
        }
        
        public static string _ARwHzg_100 {
            get {
                return ResourceManager.GetString("_ARwHzg-100", resourceCulture);
            }
        }
        
        public static string _ARwI_g_122 {
            get {
                return ResourceManager.GetString("_ARwI_g-122", resourceCulture);
            }
        }
        
        public static string _ARwI0w_118 {
            get {
                return ResourceManager.GetString("_ARwI0w-118", resourceCulture);
            }
        }
        
        public static string _ARwI4Q_119 {
            get {
                return ResourceManager.GetString("_ARwI4Q-119", resourceCulture);
            }
        }
        
        public static string _ARwI6Q_120 {
            get {
                return ResourceManager.GetString("_ARwI6Q-120", resourceCulture);
            }
        }
        
        public static string _ARwI8A_121 {
            get {
                return ResourceManager.GetString("_ARwI8A-121", resourceCulture);
            }
        }
        
        public static string _ARwIGA_105 {
            get {
                return ResourceManager.GetString("_ARwIGA-105", resourceCulture);
            }
        }
        
        public static string _ARwIig_113 {
            get {
                return ResourceManager.GetString("_ARwIig-113", resourceCulture);
            }
        }
        
        public static string _ARwIkA_114 {
            get {
                return ResourceManager.GetString("_ARwIkA-114", resourceCulture);
            }
        }
        
        public static string _ARwIKQ_106 {
            get {
                return ResourceManager.GetString("_ARwIKQ-106", resourceCulture);
            }
        }
        
        public static string _ARwIKw_107 {
            get {
                return ResourceManager.GetString("_ARwIKw-107", resourceCulture);
            }
        }
        
        public static string _ARwILA_108 {
            get {
                return ResourceManager.GetString("_ARwILA-108", resourceCulture);
            }
        }
        
        public static string _ARwIlA_115 {
            get {
                return ResourceManager.GetString("_ARwIlA-115", resourceCulture);
            }
        }
        
        public static string _ARwIMA_109 {
            get {
                return ResourceManager.GetString("_ARwIMA-109", resourceCulture);
            }
        }
        
        public static string _ARwIqQ_116 {
            get {
                return ResourceManager.GetString("_ARwIqQ-116", resourceCulture);
            }
        }
        
        public static string _ARwIsQ_117 {
            get {
                return ResourceManager.GetString("_ARwIsQ-117", resourceCulture);
            }
        }
        
        public static string _ARwISw_112 {
            get {
                return ResourceManager.GetString("_ARwISw-112", resourceCulture);
            }
        }
        
        public static string _ARwJCw_123 {
            get {
                return ResourceManager.GetString("_ARwJCw-123", resourceCulture);
            }
        }
        
        public static string _ARwJEA_124 {
            get {
                return ResourceManager.GetString("_ARwJEA-124", resourceCulture);
            }
        }
        
        public static string _ARwJFA_125 {
            get {
                return ResourceManager.GetString("_ARwJFA-125", resourceCulture);
            }
        }
        
        public static string _ARwJTA_126 {
            get {
                return ResourceManager.GetString("_ARwJTA-126", resourceCulture);
            }
        }
        
        public static string _ARwLiA_128 {
            get {
                return ResourceManager.GetString("_ARwLiA-128", resourceCulture);
            }
        }
        
        public static string _ARwLig_129 {
            get {
                return ResourceManager.GetString("_ARwLig-129", resourceCulture);
            }
        }
        
        public static string _AV42Hw_274 {
            get {
                return ResourceManager.GetString("_AV42Hw-274", resourceCulture);
            }
        }
        
        public static string _AV4LPA_51 {
            get {
                return ResourceManager.GetString("_AV4LPA-51", resourceCulture);
            }
        }
        
        public static string _AV4P_Q_138 {
            get {
                return ResourceManager.GetString("_AV4P_Q-138", resourceCulture);
            }
        }
        
        public static string _AV4P5A_135 {
            get {
                return ResourceManager.GetString("_AV4P5A-135", resourceCulture);
            }
        }
        
        public static string _AV4Pfg_123 {
            get {
                return ResourceManager.GetString("_AV4Pfg-123", resourceCulture);
            }
        }
        
        public static string _AV4Pfw_124 {
            get {
                return ResourceManager.GetString("_AV4Pfw-124", resourceCulture);
            }
        }
        
        public static string _AV4PgA_125 {
            get {
                return ResourceManager.GetString("_AV4PgA-125", resourceCulture);
            }
        }
        
        public static string _AV4PlQ_126 {
            get {
                return ResourceManager.GetString("_AV4PlQ-126", resourceCulture);
            }
        }
        
        public static string _AV4Pmg_127 {
            get {
                return ResourceManager.GetString("_AV4Pmg-127", resourceCulture);
            }
        }
        
        public static string _AV4Psg_128 {
            get {
                return ResourceManager.GetString("_AV4Psg-128", resourceCulture);
            }
        }
        
        public static string _AV4PtQ_129 {
            get {
                return ResourceManager.GetString("_AV4PtQ-129", resourceCulture);
            }
        }
        
        public static string _AV4Pww_130 {
            get {
                return ResourceManager.GetString("_AV4Pww-130", resourceCulture);
            }
        }
        
        public static string _AV4PxA_131 {
            get {
                return ResourceManager.GetString("_AV4PxA-131", resourceCulture);
            }
        }
        
        public static string _AV4PxA_132 {
            get {
                return ResourceManager.GetString("_AV4PxA-132", resourceCulture);
            }
        }
        
        public static string _AV4Q_g_158 {
            get {
                return ResourceManager.GetString("_AV4Q_g-158", resourceCulture);
            }
        }
        
        public static string _AV4PxQ_133 {
            get {
                return ResourceManager.GetString("_AV4PxQ-133", resourceCulture);
            }
        }
        
        public static string _AV4Pxw_134 {
            get {
                return ResourceManager.GetString("_AV4Pxw-134", resourceCulture);
            }
        }
        
        public static string _AV4Q_w_159 {
            get {
                return ResourceManager.GetString("_AV4Q_w-159", resourceCulture);
            }
        }
        
        public static string _AV4QAA_139 {
            get {
                return ResourceManager.GetString("_AV4QAA-139", resourceCulture);
            }
        }
        
        public static string _AV4QBg_140 {
            get {
                return ResourceManager.GetString("_AV4QBg-140", resourceCulture);
            }
        }
        
        public static string _AV4QDw_141 {
            get {
                return ResourceManager.GetString("_AV4QDw-141", resourceCulture);
            }
        }
        
        public static string _AV4QEQ_142 {
            get {
                return ResourceManager.GetString("_AV4QEQ-142", resourceCulture);
            }
        }
        
        public static string _AV4QFw_143 {
            get {
                return ResourceManager.GetString("_AV4QFw-143", resourceCulture);
            }
        }
        
        public static string _AV4QHg_144 {
            get {
                return ResourceManager.GetString("_AV4QHg-144", resourceCulture);
            }
        }
        
        public static string _AV4QJg_145 {
            get {
                return ResourceManager.GetString("_AV4QJg-145", resourceCulture);
            }
        }
        
        public static string _AV4QMA_146 {
            get {
                return ResourceManager.GetString("_AV4QMA-146", resourceCulture);
            }
        }
        
        public static string _AV4QMw_147 {
            get {
                return ResourceManager.GetString("_AV4QMw-147", resourceCulture);
            }
        }
        
        public static string _AV4QOg_148 {
            get {
                return ResourceManager.GetString("_AV4QOg-148", resourceCulture);
            }
        }
        
        public static string _AV4QOw_149 {
            get {
                return ResourceManager.GetString("_AV4QOw-149", resourceCulture);
            }
        }
        
        public static string _AV4QXA_150 {
            get {
                return ResourceManager.GetString("_AV4QXA-150", resourceCulture);
            }
        }
        
        public static string _AV4REg_160 {
            get {
                return ResourceManager.GetString("_AV4REg-160", resourceCulture);
            }
        }
        
        public static string _AV4RHg_161 {
            get {
                return ResourceManager.GetString("_AV4RHg-161", resourceCulture);
            }
        }
        
        public static string _AV4RNA_162 {
            get {
                return ResourceManager.GetString("_AV4RNA-162", resourceCulture);
            }
        }
        
        public static string _AV4RNQ_163 {
            get {
                return ResourceManager.GetString("_AV4RNQ-163", resourceCulture);
            }
        }
        
        public static string _AV4ROA_164 {
            get {
                return ResourceManager.GetString("_AV4ROA-164", resourceCulture);
            }
        }
        
        public static string _AV4RPA_165 {
            get {
                return ResourceManager.GetString("_AV4RPA-165", resourceCulture);
            }
        }
        
        public static string _AV4RPw_166 {
            get {
                return ResourceManager.GetString("_AV4RPw-166", resourceCulture);
            }
        }
        
        public static string _AV4RUA_167 {
            get {
                return ResourceManager.GetString("_AV4RUA-167", resourceCulture);
            }
        }
        
        public static string _AV4RVw_168 {
            get {
                return ResourceManager.GetString("_AV4RVw-168", resourceCulture);
            }
        }
        
        public static string _AV4RWg_169 {
            get {
                return ResourceManager.GetString("_AV4RWg-169", resourceCulture);
            }
        }
    }
}
