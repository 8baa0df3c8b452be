namespace Alnotor.Licensing.LM.Multilang {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.Licensing.LM.MultiLang", typeof(MultiLang).Assembly);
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
        
        public static string _AbvPSw_267 {
            get {
                return ResourceManager.GetString("_AbvPSw-267", resourceCulture);
            }
        }
        
        public static string _Abzg9Q_272 {
            get {
                return ResourceManager.GetString("_Abzg9Q-272", resourceCulture);
            }
        }
        
        public static string _AU4aag_119 {
            get {
                return ResourceManager.GetString("_AU4aag-119", resourceCulture);
            }
        }
        
        public static string _AU4aJQ_113 {
            get {
                return ResourceManager.GetString("_AU4aJQ-113", resourceCulture);
            }
        }
        
        public static string _AU4alA_120 {
            get {
                return ResourceManager.GetString("_AU4alA-120", resourceCulture);
            }
        }
        
        public static string _AU4alw_121 {
            get {
                return ResourceManager.GetString("_AU4alw-121", resourceCulture);
            }
        }
        
        public static string _AU4aNg_115 {
            get {
                return ResourceManager.GetString("_AU4aNg-115", resourceCulture);
            }
        }
        
        public static string _AU4aNQ_114 {
            get {
                return ResourceManager.GetString("_AU4aNQ-114", resourceCulture);
            }
        }
        
        public static string _AU4aQQ_116 {
            get {
                return ResourceManager.GetString("_AU4aQQ-116", resourceCulture);
            }
        }
        
        public static string _AU4aRQ_117 {
            get {
                return ResourceManager.GetString("_AU4aRQ-117", resourceCulture);
            }
        }
        
        public static string _AU4arw_122 {
            get {
                return ResourceManager.GetString("_AU4arw-122", resourceCulture);
            }
        }
        
        public static string _AU4asw_123 {
            get {
                return ResourceManager.GetString("_AU4asw-123", resourceCulture);
            }
        }
        
        public static string _AU4aWg_118 {
            get {
                return ResourceManager.GetString("_AU4aWg-118", resourceCulture);
            }
        }
        
        public static string _AU4bug_124 {
            get {
                return ResourceManager.GetString("_AU4bug-124", resourceCulture);
            }
        }
        
        public static string _AU4cHA_125 {
            get {
                return ResourceManager.GetString("_AU4cHA-125", resourceCulture);
            }
        }
        
        public static string _AU4cIA_126 {
            get {
                return ResourceManager.GetString("_AU4cIA-126", resourceCulture);
            }
        }
        
        public static string _AU4Tgw_1 {
            get {
                return ResourceManager.GetString("_AU4Tgw-1", resourceCulture);
            }
        }
        
        public static string _AU4Thg_12 {
            get {
                return ResourceManager.GetString("_AU4Thg-12", resourceCulture);
            }
        }
        
        public static string _AU4Thg_13 {
            get {
                return ResourceManager.GetString("_AU4Thg-13", resourceCulture);
            }
        }
        
        public static string _AU4Thg_14 {
            get {
                return ResourceManager.GetString("_AU4Thg-14", resourceCulture);
            }
        }
        
        public static string _AU4Thg_15 {
            get {
                return ResourceManager.GetString("_AU4Thg-15", resourceCulture);
            }
        }
        
        public static string _AU4Thg_16 {
            get {
                return ResourceManager.GetString("_AU4Thg-16", resourceCulture);
            }
        }
        
        public static string _AU4Thg_17 {
            get {
                return ResourceManager.GetString("_AU4Thg-17", resourceCulture);
            }
        }
        
        public static string _AU4Thg_18 {
            get {
                return ResourceManager.GetString("_AU4Thg-18", resourceCulture);
            }
        }
        
        public static string _AU4Thg_19 {
            get {
                return ResourceManager.GetString("_AU4Thg-19", resourceCulture);
            }
        }
        
        public static string _AU4Thg_20 {
            get {
                return ResourceManager.GetString("_AU4Thg-20", resourceCulture);
            }
        }
        
        public static string _AU4Thg_21 {
            get {
                return ResourceManager.GetString("_AU4Thg-21", resourceCulture);
            }
        }
        
        public static string _AU4Thg_22 {
            get {
                return ResourceManager.GetString("_AU4Thg-22", resourceCulture);
            }
        }
        
        public static string _AU4Thg_23 {
            get {
                return ResourceManager.GetString("_AU4Thg-23", resourceCulture);
            }
        }
        
        public static string _AU4Thg_24 {
            get {
                return ResourceManager.GetString("_AU4Thg-24", resourceCulture);
            }
        }
        
        public static string _AU4Thg_25 {
            get {
                return ResourceManager.GetString("_AU4Thg-25", resourceCulture);
            }
        }
        
        public static string _AU4Thg_26 {
            get {
                return ResourceManager.GetString("_AU4Thg-26", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_10 {
            get {
                return ResourceManager.GetString("_AU4ThQ-10", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_11 {
            get {
                return ResourceManager.GetString("_AU4ThQ-11", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_2 {
            get {
                return ResourceManager.GetString("_AU4ThQ-2", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_3 {
            get {
                return ResourceManager.GetString("_AU4ThQ-3", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_4 {
            get {
                return ResourceManager.GetString("_AU4ThQ-4", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_5 {
            get {
                return ResourceManager.GetString("_AU4ThQ-5", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_6 {
            get {
                return ResourceManager.GetString("_AU4ThQ-6", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_7 {
            get {
                return ResourceManager.GetString("_AU4ThQ-7", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_8 {
            get {
                return ResourceManager.GetString("_AU4ThQ-8", resourceCulture);
            }
        }
        
        public static string _AU4ThQ_9 {
            get {
                return ResourceManager.GetString("_AU4ThQ-9", resourceCulture);
            }
        }
        
        public static string _AU4Thw_27 {
            get {
                return ResourceManager.GetString("_AU4Thw-27", resourceCulture);
            }
        }
        
        public static string _AU4Thw_28 {
            get {
                return ResourceManager.GetString("_AU4Thw-28", resourceCulture);
            }
        }
        
        public static string _AU4Thw_29 {
            get {
                return ResourceManager.GetString("_AU4Thw-29", resourceCulture);
            }
        }
        
        public static string _AU4Thw_30 {
            get {
                return ResourceManager.GetString("_AU4Thw-30", resourceCulture);
            }
        }
        
        public static string _AU4Thw_31 {
            get {
                return ResourceManager.GetString("_AU4Thw-31", resourceCulture);
            }
        }
        
        public static string _AU4Thw_32 {
            get {
                return ResourceManager.GetString("_AU4Thw-32", resourceCulture);
            }
        }
        
        public static string _AU4Thw_33 {
            get {
                return ResourceManager.GetString("_AU4Thw-33", resourceCulture);
            }
        }
        
        public static string _AU4Thw_34 {
            get {
                return ResourceManager.GetString("_AU4Thw-34", resourceCulture);
            }
        }
        
        public static string _AU4Thw_35 {
            get {
                return ResourceManager.GetString("_AU4Thw-35", resourceCulture);
            }
        }
        
        public static string _AU4Thw_36 {
            get {
                return ResourceManager.GetString("_AU4Thw-36", resourceCulture);
            }
        }
        
        public static string _AU4Thw_37 {
            get {
                return ResourceManager.GetString("_AU4Thw-37", resourceCulture);
            }
        }
        
        public static string _AU4Thw_38 {
            get {
                return ResourceManager.GetString("_AU4Thw-38", resourceCulture);
            }
        }
        
        public static string _AU4Thw_39 {
            get {
                return ResourceManager.GetString("_AU4Thw-39", resourceCulture);
            }
        }
        
        public static string _AU4Thw_40 {
            get {
                return ResourceManager.GetString("_AU4Thw-40", resourceCulture);
            }
        }
        
        public static string _AU4Thw_41 {
            get {
                return ResourceManager.GetString("_AU4Thw-41", resourceCulture);
            }
        }
        
        public static string _AU4Thw_42 {
            get {
                return ResourceManager.GetString("_AU4Thw-42", resourceCulture);
            }
        }
        
        public static string _AU4Thw_43 {
            get {
                return ResourceManager.GetString("_AU4Thw-43", resourceCulture);
            }
        }
        
        public static string _AU4Thw_44 {
            get {
                return ResourceManager.GetString("_AU4Thw-44", resourceCulture);
            }
        }
        
        public static string _AU4Thw_45 {
            get {
                return ResourceManager.GetString("_AU4Thw-45", resourceCulture);
            }
        }
        
        public static string _AU4Thw_46 {
            get {
                return ResourceManager.GetString("_AU4Thw-46", resourceCulture);
            }
        }
        
        public static string _AU4Thw_47 {
            get {
                return ResourceManager.GetString("_AU4Thw-47", resourceCulture);
            }
        }
        
        public static string _AU4Thw_48 {
            get {
                return ResourceManager.GetString("_AU4Thw-48", resourceCulture);
            }
        }
        
        public static string _AU4Thw_49 {
            get {
                return ResourceManager.GetString("_AU4Thw-49", resourceCulture);
            }
        }
        
        public static string _AU4Thw_50 {
            get {
                return ResourceManager.GetString("_AU4Thw-50", resourceCulture);
            }
        }
        
        public static string _AU4Thw_51 {
            get {
                return ResourceManager.GetString("_AU4Thw-51", resourceCulture);
            }
        }
        
        public static string _AU4Thw_52 {
            get {
                return ResourceManager.GetString("_AU4Thw-52", resourceCulture);
            }
        }
        
        public static string _AU4v5Q_130 {
            get {
                return ResourceManager.GetString("_AU4v5Q-130", resourceCulture);
            }
        }
        
        public static string _AU4v5w_131 {
            get {
                return ResourceManager.GetString("_AU4v5w-131", resourceCulture);
            }
        }
        
        public static string _AU4v6A_132 {
            get {
                return ResourceManager.GetString("_AU4v6A-132", resourceCulture);
            }
        }
        
        public static string _AU4v7Q_133 {
            get {
                return ResourceManager.GetString("_AU4v7Q-133", resourceCulture);
            }
        }
        
        public static string _AU4v8w_134 {
            get {
                return ResourceManager.GetString("_AU4v8w-134", resourceCulture);
            }
        }
        
        public static string _AU4v9g_135 {
            get {
                return ResourceManager.GetString("_AU4v9g-135", resourceCulture);
            }
        }
        
        public static string _AU4VaA_56 {
            get {
                return ResourceManager.GetString("_AU4VaA-56", resourceCulture);
            }
        }
        
        public static string _AU4VaQ_57 {
            get {
                return ResourceManager.GetString("_AU4VaQ-57", resourceCulture);
            }
        }
        
        public static string _AU4Vbw_58 {
            get {
                return ResourceManager.GetString("_AU4Vbw-58", resourceCulture);
            }
        }
        
        public static string _AU4Vcw_59 {
            get {
                return ResourceManager.GetString("_AU4Vcw-59", resourceCulture);
            }
        }
        
        public static string _AU4VdQ_60 {
            get {
                return ResourceManager.GetString("_AU4VdQ-60", resourceCulture);
            }
        }
        
        public static string _AU4Veg_61 {
            get {
                return ResourceManager.GetString("_AU4Veg-61", resourceCulture);
            }
        }
        
        public static string _AU4VPw_53 {
            get {
                return ResourceManager.GetString("_AU4VPw-53", resourceCulture);
            }
        }
        
        public static string _AU4VVg_54 {
            get {
                return ResourceManager.GetString("_AU4VVg-54", resourceCulture);
            }
        }
        
        public static string _AU4vww_127 {
            get {
                return ResourceManager.GetString("_AU4vww-127", resourceCulture);
            }
        }
        
        public static string _AU4vyQ_128 {
            get {
                return ResourceManager.GetString("_AU4vyQ-128", resourceCulture);
            }
        }
        
        public static string _AU4vyw_129 {
            get {
                return ResourceManager.GetString("_AU4vyw-129", resourceCulture);
            }
        }
        
        public static string _AU4VZA_55 {
            get {
                return ResourceManager.GetString("_AU4VZA-55", resourceCulture);
            }
        }
        
        public static string _AU4wAw_138 {
            get {
                return ResourceManager.GetString("_AU4wAw-138", resourceCulture);
            }
        }
        
        public static string _AU4wCQ_139 {
            get {
                return ResourceManager.GetString("_AU4wCQ-139", resourceCulture);
            }
        }
        
        public static string _AU4wDg_140 {
            get {
                return ResourceManager.GetString("_AU4wDg-140", resourceCulture);
            }
        }
        
        public static string _AU4WDg_62 {
            get {
                return ResourceManager.GetString("_AU4WDg-62", resourceCulture);
            }
        }
        
        public static string _AU4WEg_63 {
            get {
                return ResourceManager.GetString("_AU4WEg-63", resourceCulture);
            }
        }
        
        public static string _AU4wFA_141 {
            get {
                return ResourceManager.GetString("_AU4wFA-141", resourceCulture);
            }
        }
        
        public static string _AU4wHw_142 {
            get {
                return ResourceManager.GetString("_AU4wHw-142", resourceCulture);
            }
        }
        
        public static string _AU4wKA_143 {
            get {
                return ResourceManager.GetString("_AU4wKA-143", resourceCulture);
            }
        }
        
        public static string _AU4WPw_64 {
            get {
                return ResourceManager.GetString("_AU4WPw-64", resourceCulture);
            }
        }
        
        public static string _AU4Y2w_74 {
            get {
                return ResourceManager.GetString("_AU4Y2w-74", resourceCulture);
            }
        }
        
        public static string _AU4Y3g_75 {
            get {
                return ResourceManager.GetString("_AU4Y3g-75", resourceCulture);
            }
        }
        
        public static string _AU4Y5g_76 {
            get {
                return ResourceManager.GetString("_AU4Y5g-76", resourceCulture);
            }
        }
        
        public static string _AU4Y7A_77 {
            get {
                return ResourceManager.GetString("_AU4Y7A-77", resourceCulture);
            }
        }
        
        public static string _AU4Ymg_65 {
            get {
                return ResourceManager.GetString("_AU4Ymg-65", resourceCulture);
            }
        }
        
        public static string _AU4YoQ_66 {
            get {
                return ResourceManager.GetString("_AU4YoQ-66", resourceCulture);
            }
        }
        
        public static string _AU4Yow_67 {
            get {
                return ResourceManager.GetString("_AU4Yow-67", resourceCulture);
            }
        }
        
        public static string _AU4YqA_68 {
            get {
                return ResourceManager.GetString("_AU4YqA-68", resourceCulture);
            }
        }
        
        public static string _AU4Yqw_69 {
            get {
                return ResourceManager.GetString("_AU4Yqw-69", resourceCulture);
            }
        }
        
        public static string _AU4YsA_70 {
            get {
                return ResourceManager.GetString("_AU4YsA-70", resourceCulture);
            }
        }
        
        public static string _AU4Ytw_71 {
            get {
                return ResourceManager.GetString("_AU4Ytw-71", resourceCulture);
            }
        }
        
        public static string _AU4Yww_72 {
            get {
                return ResourceManager.GetString("_AU4Yww-72", resourceCulture);
            }
        }
        
        public static string _AU4Yzg_73 {
            get {
                return ResourceManager.GetString("_AU4Yzg-73", resourceCulture);
            }
        }
        
        public static string _AU4Z0g_107 {
            get {
                return ResourceManager.GetString("_AU4Z0g-107", resourceCulture);
            }
        }
        
        public static string _AU4Z0g_108 {
            get {
                return ResourceManager.GetString("_AU4Z0g-108", resourceCulture);
            }
        }
        
        public static string _AU4Z0Q_106 {
            get {
                return ResourceManager.GetString("_AU4Z0Q-106", resourceCulture);
            }
        }
        
        public static string _AU4Z2Q_109 {
            get {
                return ResourceManager.GetString("_AU4Z2Q-109", resourceCulture);
            }
        }
        
        public static string _AU4Z3g_110 {
            get {
                return ResourceManager.GetString("_AU4Z3g-110", resourceCulture);
            }
        }
        
        public static string _AU4Z5A_111 {
            get {
                return ResourceManager.GetString("_AU4Z5A-111", resourceCulture);
            }
        }
        
        public static string _AU4Z6Q_112 {
            get {
                return ResourceManager.GetString("_AU4Z6Q-112", resourceCulture);
            }
        }
        
        public static string _AU4Zfg_99 {
            get {
                return ResourceManager.GetString("_AU4Zfg-99", resourceCulture);
            }
        }
        
        public static string _AU4ZgQ_100 {
            get {
                return ResourceManager.GetString("_AU4ZgQ-100", resourceCulture);
            }
        }
        
        public static string _AU4ZhQ_101 {
            get {
                return ResourceManager.GetString("_AU4ZhQ-101", resourceCulture);
            }
        }
        
        public static string _AU4ZNA_78 {
            get {
                return ResourceManager.GetString("_AU4ZNA-78", resourceCulture);
            }
        }
        
        public static string _AU4ZNQ_79 {
            get {
                return ResourceManager.GetString("_AU4ZNQ-79", resourceCulture);
            }
        }
        
        public static string _AU4ZOA_80 {
            get {
                return ResourceManager.GetString("_AU4ZOA-80", resourceCulture);
            }
        }
        
        public static string _AU4ZPw_81 {
            get {
                return ResourceManager.GetString("_AU4ZPw-81", resourceCulture);
            }
        }
        
        public static string _AU4ZQQ_82 {
            get {
                return ResourceManager.GetString("_AU4ZQQ-82", resourceCulture);
            }
        }
        
        public static string _AU4ZQw_83 {
            get {
                return ResourceManager.GetString("_AU4ZQw-83", resourceCulture);
            }
        }
        
        public static string _AU4ZRA_84 {
            get {
                return ResourceManager.GetString("_AU4ZRA-84", resourceCulture);
            }
        }
        
        public static string _AU4ZRA_85 {
            get {
                return ResourceManager.GetString("_AU4ZRA-85", resourceCulture);
            }
        }
        
        public static string _AU4ZRg_87 {
            get {
                return ResourceManager.GetString("_AU4ZRg-87", resourceCulture);
            }
        }
        
        public static string _AU4ZRQ_86 {
            get {
                return ResourceManager.GetString("_AU4ZRQ-86", resourceCulture);
            }
        }
        
        public static string _AU4ZRw_88 {
            get {
                return ResourceManager.GetString("_AU4ZRw-88", resourceCulture);
            }
        }
        
        public static string _AU4Zug_102 {
            get {
                return ResourceManager.GetString("_AU4Zug-102", resourceCulture);
            }
        }
        
        public static string _AU4Zuw_103 {
            get {
                return ResourceManager.GetString("_AU4Zuw-103", resourceCulture);
            }
        }
        
        public static string _AU4ZWg_91 {
            get {
                return ResourceManager.GetString("_AU4ZWg-91", resourceCulture);
            }
        }
        
        public static string _AU4ZWQ_89 {
            get {
                return ResourceManager.GetString("_AU4ZWQ-89", resourceCulture);
            }
        }
        
        public static string _AU4ZWQ_90 {
            get {
                return ResourceManager.GetString("_AU4ZWQ-90", resourceCulture);
            }
        }
        
        public static string _AU4ZWw_92 {
            get {
                return ResourceManager.GetString("_AU4ZWw-92", resourceCulture);
            }
        }
        
        public static string _AU4ZxA_104 {
            get {
                return ResourceManager.GetString("_AU4ZxA-104", resourceCulture);
            }
        }
        
        public static string _AU4ZXQ_93 {
            get {
                return ResourceManager.GetString("_AU4ZXQ-93", resourceCulture);
            }
        }
        
        public static string _AU4Zxw_105 {
            get {
                return ResourceManager.GetString("_AU4Zxw-105", resourceCulture);
            }
        }
        
        public static string _AU4ZXw_94 {
            get {
                return ResourceManager.GetString("_AU4ZXw-94", resourceCulture);
            }
        }
        
        public static string _AU4ZYA_95 {
            get {
                return ResourceManager.GetString("_AU4ZYA-95", resourceCulture);
            }
        }
        
        public static string _AU4ZYg_96 {
            get {
                return ResourceManager.GetString("_AU4ZYg-96", resourceCulture);
            }
        }
        
        public static string _AU4ZYw_97 {
            get {
                return ResourceManager.GetString("_AU4ZYw-97", resourceCulture);
            }
        }
        
        public static string _AU4ZZA_98 {
            get {
                return ResourceManager.GetString("_AU4ZZA-98", resourceCulture);
            }
        }
        
        public static string _AU5a_w_185 {
            get {
                return ResourceManager.GetString("_AU5a_w-185", resourceCulture);
            }
        }
        
        public static string _AU5aRA_182 {
            get {
                return ResourceManager.GetString("_AU5aRA-182", resourceCulture);
            }
        }
        
        public static string _AU5axA_184 {
            get {
                return ResourceManager.GetString("_AU5axA-184", resourceCulture);
            }
        }
        
        public static string _AU5baA_186 {
            get {
                return ResourceManager.GetString("_AU5baA-186", resourceCulture);
            }
        }
        
        public static string _AU5bhQ_187 {
            get {
                return ResourceManager.GetString("_AU5bhQ-187", resourceCulture);
            }
        }
        
        public static string _AU5c7Q_190 {
            get {
                return ResourceManager.GetString("_AU5c7Q-190", resourceCulture);
            }
        }
        
        public static string _AU5cVw_188 {
            get {
                return ResourceManager.GetString("_AU5cVw-188", resourceCulture);
            }
        }
        
        public static string _AU5cXA_189 {
            get {
                return ResourceManager.GetString("_AU5cXA-189", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_220 {
            get {
                return ResourceManager.GetString("_AU5d_Q-220", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_221 {
            get {
                return ResourceManager.GetString("_AU5d_Q-221", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_222 {
            get {
                return ResourceManager.GetString("_AU5d_Q-222", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_223 {
            get {
                return ResourceManager.GetString("_AU5d_Q-223", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_224 {
            get {
                return ResourceManager.GetString("_AU5d_Q-224", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_225 {
            get {
                return ResourceManager.GetString("_AU5d_Q-225", resourceCulture);
            }
        }
        
        public static string _AU5d_Q_226 {
            get {
                return ResourceManager.GetString("_AU5d_Q-226", resourceCulture);
            }
        }
        
        public static string _AU5d1g_212 {
            get {
                return ResourceManager.GetString("_AU5d1g-212", resourceCulture);
            }
        }
        
        public static string _AU5d2A_213 {
            get {
                return ResourceManager.GetString("_AU5d2A-213", resourceCulture);
            }
        }
        
        public static string _AU5d3A_214 {
            get {
                return ResourceManager.GetString("_AU5d3A-214", resourceCulture);
            }
        }
        
        public static string _AU5d4w_215 {
            get {
                return ResourceManager.GetString("_AU5d4w-215", resourceCulture);
            }
        }
        
        public static string _AU5d5Q_216 {
            get {
                return ResourceManager.GetString("_AU5d5Q-216", resourceCulture);
            }
        }
        
        public static string _AU5d5w_217 {
            get {
                return ResourceManager.GetString("_AU5d5w-217", resourceCulture);
            }
        }
        
        public static string _AU5d6g_218 {
            get {
                return ResourceManager.GetString("_AU5d6g-218", resourceCulture);
            }
        }
        
        public static string _AU5d7A_219 {
            get {
                return ResourceManager.GetString("_AU5d7A-219", resourceCulture);
            }
        }
        
        public static string _AU5ddw_198 {
            get {
                return ResourceManager.GetString("_AU5ddw-198", resourceCulture);
            }
        }
        
        public static string _AU5dfg_199 {
            get {
                return ResourceManager.GetString("_AU5dfg-199", resourceCulture);
            }
        }
        
        public static string _AU5dfw_200 {
            get {
                return ResourceManager.GetString("_AU5dfw-200", resourceCulture);
            }
        }
        
        public static string _AU5dJg_191 {
            get {
                return ResourceManager.GetString("_AU5dJg-191", resourceCulture);
            }
        }
        
        public static string _AU5dkg_201 {
            get {
                return ResourceManager.GetString("_AU5dkg-201", resourceCulture);
            }
        }
        
        public static string _AU5dlw_202 {
            get {
                return ResourceManager.GetString("_AU5dlw-202", resourceCulture);
            }
        }
        
        public static string _AU5dow_203 {
            get {
                return ResourceManager.GetString("_AU5dow-203", resourceCulture);
            }
        }
        
        public static string _AU5dPQ_192 {
            get {
                return ResourceManager.GetString("_AU5dPQ-192", resourceCulture);
            }
        }
        
        public static string _AU5dqQ_204 {
            get {
                return ResourceManager.GetString("_AU5dqQ-204", resourceCulture);
            }
        }
        
        public static string _AU5dRg_193 {
            get {
                return ResourceManager.GetString("_AU5dRg-193", resourceCulture);
            }
        }
        
        public static string _AU5drQ_205 {
            get {
                return ResourceManager.GetString("_AU5drQ-205", resourceCulture);
            }
        }
        
        public static string _AU5dsw_206 {
            get {
                return ResourceManager.GetString("_AU5dsw-206", resourceCulture);
            }
        }
        
        public static string _AU5duA_207 {
            get {
                return ResourceManager.GetString("_AU5duA-207", resourceCulture);
            }
        }
        
        public static string _AU5dvg_208 {
            get {
                return ResourceManager.GetString("_AU5dvg-208", resourceCulture);
            }
        }
        
        public static string _AU5dVQ_194 {
            get {
                return ResourceManager.GetString("_AU5dVQ-194", resourceCulture);
            }
        }
        
        public static string _AU5dVw_195 {
            get {
                return ResourceManager.GetString("_AU5dVw-195", resourceCulture);
            }
        }
        
        public static string _AU5dWw_196 {
            get {
                return ResourceManager.GetString("_AU5dWw-196", resourceCulture);
            }
        }
        
        public static string _AU5dxA_209 {
            get {
                return ResourceManager.GetString("_AU5dxA-209", resourceCulture);
            }
        }
        
        public static string _AU5dyg_210 {
            get {
                return ResourceManager.GetString("_AU5dyg-210", resourceCulture);
            }
        }
        
        public static string _AU5dYQ_197 {
            get {
                return ResourceManager.GetString("_AU5dYQ-197", resourceCulture);
            }
        }
        
        public static string _AU5dzw_211 {
            get {
                return ResourceManager.GetString("_AU5dzw-211", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_227 {
            get {
                return ResourceManager.GetString("_AU5eDQ-227", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_228 {
            get {
                return ResourceManager.GetString("_AU5eDQ-228", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_229 {
            get {
                return ResourceManager.GetString("_AU5eDQ-229", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_230 {
            get {
                return ResourceManager.GetString("_AU5eDQ-230", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_231 {
            get {
                return ResourceManager.GetString("_AU5eDQ-231", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_232 {
            get {
                return ResourceManager.GetString("_AU5eDQ-232", resourceCulture);
            }
        }
        
        public static string _AU5eDQ_233 {
            get {
                return ResourceManager.GetString("_AU5eDQ-233", resourceCulture);
            }
        }
        
        public static string _AU5eFA_234 {
            get {
                return ResourceManager.GetString("_AU5eFA-234", resourceCulture);
            }
        }
        
        public static string _AU5eFA_235 {
            get {
                return ResourceManager.GetString("_AU5eFA-235", resourceCulture);
            }
        }
        
        public static string _AU5eFA_236 {
            get {
                return ResourceManager.GetString("_AU5eFA-236", resourceCulture);
            }
        }
        
        public static string _AU5eFA_237 {
            get {
                return ResourceManager.GetString("_AU5eFA-237", resourceCulture);
            }
        }
        
        public static string _AU5eFA_238 {
            get {
                return ResourceManager.GetString("_AU5eFA-238", resourceCulture);
            }
        }
        
        public static string _AU5eFA_239 {
            get {
                return ResourceManager.GetString("_AU5eFA-239", resourceCulture);
            }
        }
        
        public static string _AU5eFA_240 {
            get {
                return ResourceManager.GetString("_AU5eFA-240", resourceCulture);
            }
        }
        
        public static string _AU5eKA_241 {
            get {
                return ResourceManager.GetString("_AU5eKA-241", resourceCulture);
            }
        }
        
        public static string _AU5eKA_242 {
            get {
                return ResourceManager.GetString("_AU5eKA-242", resourceCulture);
            }
        }
        
        public static string _AU5eKA_243 {
            get {
                return ResourceManager.GetString("_AU5eKA-243", resourceCulture);
            }
        }
        
        public static string _AU5eKA_244 {
            get {
                return ResourceManager.GetString("_AU5eKA-244", resourceCulture);
            }
        }
        
        public static string _AU5eKA_245 {
            get {
                return ResourceManager.GetString("_AU5eKA-245", resourceCulture);
            }
        }
        
        public static string _AU5eMg_246 {
            get {
                return ResourceManager.GetString("_AU5eMg-246", resourceCulture);
            }
        }
        
        public static string _AU5eMg_247 {
            get {
                return ResourceManager.GetString("_AU5eMg-247", resourceCulture);
            }
        }
        
        public static string _AU5eMg_248 {
            get {
                return ResourceManager.GetString("_AU5eMg-248", resourceCulture);
            }
        }
        
        public static string _AU5eMg_249 {
            get {
                return ResourceManager.GetString("_AU5eMg-249", resourceCulture);
            }
        }
        
        public static string _AU5eQg_250 {
            get {
                return ResourceManager.GetString("_AU5eQg-250", resourceCulture);
            }
        }
        
        public static string _AU5eQg_251 {
            get {
                return ResourceManager.GetString("_AU5eQg-251", resourceCulture);
            }
        }
        
        public static string _AU5eQg_252 {
            get {
                return ResourceManager.GetString("_AU5eQg-252", resourceCulture);
            }
        }
        
        public static string _AU5eQg_253 {
            get {
                return ResourceManager.GetString("_AU5eQg-253", resourceCulture);
            }
        }
        
        public static string _AU5eQg_254 {
            get {
                return ResourceManager.GetString("_AU5eQg-254", resourceCulture);
            }
        }
        
        public static string _AU5eQg_255 {
            get {
                return ResourceManager.GetString("_AU5eQg-255", resourceCulture);
            }
        }
        
        public static string _AU5eUA_256 {
            get {
                return ResourceManager.GetString("_AU5eUA-256", resourceCulture);
            }
        }
        
        public static string _AU5eVA_257 {
            get {
                return ResourceManager.GetString("_AU5eVA-257", resourceCulture);
            }
        }
        
        public static string _AU5eVg_258 {
            get {
                return ResourceManager.GetString("_AU5eVg-258", resourceCulture);
            }
        }
        
        public static string _AU5eWg_259 {
            get {
                return ResourceManager.GetString("_AU5eWg-259", resourceCulture);
            }
        }
        
        public static string _AU5eXQ_260 {
            get {
                return ResourceManager.GetString("_AU5eXQ-260", resourceCulture);
            }
        }
        
        public static string _AU5X8w_160 {
            get {
                return ResourceManager.GetString("_AU5X8w-160", resourceCulture);
            }
        }
        
        public static string _AU5XgA_149 {
            get {
                return ResourceManager.GetString("_AU5XgA-149", resourceCulture);
            }
        }
        
        public static string _AU5XhQ_150 {
            get {
                return ResourceManager.GetString("_AU5XhQ-150", resourceCulture);
            }
        }
        
        public static string _AU5XiQ_151 {
            get {
                return ResourceManager.GetString("_AU5XiQ-151", resourceCulture);
            }
        }
        
        public static string _AU5Xiw_152 {
            get {
                return ResourceManager.GetString("_AU5Xiw-152", resourceCulture);
            }
        }
        
        public static string _AU5XlA_153 {
            get {
                return ResourceManager.GetString("_AU5XlA-153", resourceCulture);
            }
        }
        
        public static string _AU5XlQ_154 {
            get {
                return ResourceManager.GetString("_AU5XlQ-154", resourceCulture);
            }
        }
        
        public static string _AU5Xlw_155 {
            get {
                return ResourceManager.GetString("_AU5Xlw-155", resourceCulture);
            }
        }
        
        public static string _AU5Xmg_156 {
            get {
                return ResourceManager.GetString("_AU5Xmg-156", resourceCulture);
            }
        }
        
        public static string _AU5Xqw_157 {
            get {
                return ResourceManager.GetString("_AU5Xqw-157", resourceCulture);
            }
        }
        
        public static string _AU5XVA_144 {
            get {
                return ResourceManager.GetString("_AU5XVA-144", resourceCulture);
            }
        }
        
        public static string _AU5XWA_145 {
            get {
                return ResourceManager.GetString("_AU5XWA-145", resourceCulture);
            }
        }
        
        public static string _AU5XyQ_158 {
            get {
                return ResourceManager.GetString("_AU5XyQ-158", resourceCulture);
            }
        }
        
        public static string _AU5XYw_146 {
            get {
                return ResourceManager.GetString("_AU5XYw-146", resourceCulture);
            }
        }
        
        public static string _AU5XZg_147 {
            get {
                return ResourceManager.GetString("_AU5XZg-147", resourceCulture);
            }
        }
        
        public static string _AU5XZw_148 {
            get {
                return ResourceManager.GetString("_AU5XZw-148", resourceCulture);
            }
        }
        
        public static string _AU5Xzw_159 {
            get {
                return ResourceManager.GetString("_AU5Xzw-159", resourceCulture);
            }
        }
        
        public static string _AU5YaA_170 {
            get {
                return ResourceManager.GetString("_AU5YaA-170", resourceCulture);
            }
        }
        
        public static string _AU5YaA_178 {
            get {
                return ResourceManager.GetString("_AU5YaA-178", resourceCulture);
            }
        }
        
        public static string _AU5Yag_171 {
            get {
                return ResourceManager.GetString("_AU5Yag-171", resourceCulture);
            }
        }
        
        public static string _AU5Ybg_172 {
            get {
                return ResourceManager.GetString("_AU5Ybg-172", resourceCulture);
            }
        }
        
        public static string _AU5YJQ_161 {
            get {
                return ResourceManager.GetString("_AU5YJQ-161", resourceCulture);
            }
        }
        
        public static string _AU5YQw_162 {
            get {
                return ResourceManager.GetString("_AU5YQw-162", resourceCulture);
            }
        }
        
        public static string _AU5YRg_163 {
            get {
                return ResourceManager.GetString("_AU5YRg-163", resourceCulture);
            }
        }
        
        public static string _AU5YSA_164 {
            get {
                return ResourceManager.GetString("_AU5YSA-164", resourceCulture);
            }
        }
        
        public static string _AU5YSw_165 {
            get {
                return ResourceManager.GetString("_AU5YSw-165", resourceCulture);
            }
        }
        
        public static string _AU5YTg_166 {
            get {
                return ResourceManager.GetString("_AU5YTg-166", resourceCulture);
            }
        }
        
        public static string _AU5YXg_167 {
            get {
                return ResourceManager.GetString("_AU5YXg-167", resourceCulture);
            }
        }
        
        public static string _AU5YYA_168 {
            get {
                return ResourceManager.GetString("_AU5YYA-168", resourceCulture);
            }
        }
        
        public static string _AU5YYg_169 {
            get {
                return ResourceManager.GetString("_AU5YYg-169", resourceCulture);
            }
        }
        
        public static string _AU5Z_w_180 {
            get {
                return ResourceManager.GetString("_AU5Z_w-180", resourceCulture);
            }
        }
        
        public static string _AU5ZMw_173 {
            get {
                return ResourceManager.GetString("_AU5ZMw-173", resourceCulture);
            }
        }
        
        public static string _AU5ZtQ_174 {
            get {
                return ResourceManager.GetString("_AU5ZtQ-174", resourceCulture);
            }
        }
        
        public static string _AU5ZuA_175 {
            get {
                return ResourceManager.GetString("_AU5ZuA-175", resourceCulture);
            }
        }
        
        public static string _AU5ZwQ_176 {
            get {
                return ResourceManager.GetString("_AU5ZwQ-176", resourceCulture);
            }
        }
        
        public static string _AU5Zyg_177 {
            get {
                return ResourceManager.GetString("_AU5Zyg-177", resourceCulture);
            }
        }
    }
}
