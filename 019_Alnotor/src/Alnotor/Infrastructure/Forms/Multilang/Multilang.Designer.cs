#pragma warning disable 1591

namespace Alnotor.Infrastructure.Forms.Multilang {
    using System.Diagnostics;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MultiLang {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal MultiLang() {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new System.Resources.ResourceManager("Alnotor.Infrastructure.Forms.MultiLang", typeof(MultiLang).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string __Installwizard_0 {
            get {
                return ResourceManager.GetString("__Installwizard-0", resourceCulture);
            }
        }

        public static string _AfCMKg_228 {
            get {
                return ResourceManager.GetString("_AfCMKg-228", resourceCulture);
            }
        }
        
        public static string _AfCMKg_229 {
            get {
                return ResourceManager.GetString("_AfCMKg-229", resourceCulture);
            }
        }
        
        public static string _AfCMKg_230 {
            get {
                return ResourceManager.GetString("_AfCMKg-230", resourceCulture);
            }
        }
        
        public static string _AfCMKg_231 {
            get {
                return ResourceManager.GetString("_AfCMKg-231", resourceCulture);
            }
        }
        
        public static string _AfCMKg_232 {
            get {
                return ResourceManager.GetString("_AfCMKg-232", resourceCulture);
            }
        }
        
        public static string _AfCMKg_233 {
            get {
                return ResourceManager.GetString("_AfCMKg-233", resourceCulture);
            }
        }
        
        public static string _AfCMKg_234 {
            get {
                return ResourceManager.GetString("_AfCMKg-234", resourceCulture);
            }
        }
        
        public static string _AfCMKg_235 {
            get {
                return ResourceManager.GetString("_AfCMKg-235", resourceCulture);
            }
        }
        
        public static string _AfCMKg_236 {
            get {
                return ResourceManager.GetString("_AfCMKg-236", resourceCulture);
            }
        }
        
        public static string _AfCMKg_237 {
            get {
                return ResourceManager.GetString("_AfCMKg-237", resourceCulture);
            }
        }
        
        public static string _AfCMKg_238 {
            get {
                return ResourceManager.GetString("_AfCMKg-238", resourceCulture);
            }
        }
        
        public static string _AfCMKg_239 {
            get {
                return ResourceManager.GetString("_AfCMKg-239", resourceCulture);
            }
        }
        
        public static string _AfCMKg_240 {
            get {
                return ResourceManager.GetString("_AfCMKg-240", resourceCulture);
            }
        }
        
        public static string _AfCMKg_241 {
            get {
                return ResourceManager.GetString("_AfCMKg-241", resourceCulture);
            }
        }
        
        public static string _AfCMKg_242 {
            get {
                return ResourceManager.GetString("_AfCMKg-242", resourceCulture);
            }
        }
        
        public static string _AfCMKg_243 {
            get {
                return ResourceManager.GetString("_AfCMKg-243", resourceCulture);
            }
        }
        
        public static string _AfCMKg_244 {
            get {
                return ResourceManager.GetString("_AfCMKg-244", resourceCulture);
            }
        }
        
        public static string _AfCMKg_245 {
            get {
                return ResourceManager.GetString("_AfCMKg-245", resourceCulture);
            }
        }
        
        public static string _AfCMKg_246 {
            get {
                return ResourceManager.GetString("_AfCMKg-246", resourceCulture);
            }
        }
        
        public static string _AfCMKg_247 {
            get {
                return ResourceManager.GetString("_AfCMKg-247", resourceCulture);
            }
        }
        
        public static string _AfCMKg_248 {
            get {
                return ResourceManager.GetString("_AfCMKg-248", resourceCulture);
            }
        }
        
        public static string _AfCMKg_249 {
            get {
                return ResourceManager.GetString("_AfCMKg-249", resourceCulture);
            }
        }
        
        public static string _AfCMKg_250 {
            get {
                return ResourceManager.GetString("_AfCMKg-250", resourceCulture);
            }
        }
        
        public static string _AfCMKg_251 {
            get {
                return ResourceManager.GetString("_AfCMKg-251", resourceCulture);
            }
        }
        
        public static string _AfCMKg_252 {
            get {
                return ResourceManager.GetString("_AfCMKg-252", resourceCulture);
            }
        }
        
        public static string _AfCMKg_253 {
            get {
                return ResourceManager.GetString("_AfCMKg-253", resourceCulture);
            }
        }
        
        public static string _AfCMKg_254 {
            get {
                return ResourceManager.GetString("_AfCMKg-254", resourceCulture);
            }
        }
        
        public static string _AfCMKg_255 {
            get {
                return ResourceManager.GetString("_AfCMKg-255", resourceCulture);
            }
        }
        
        public static string _AfCMKg_256 {
            get {
                return ResourceManager.GetString("_AfCMKg-256", resourceCulture);
            }
        }
        
        public static string _AfCMKg_257 {
            get {
                return ResourceManager.GetString("_AfCMKg-257", resourceCulture);
            }
        }
        
        public static string _AfCMKg_258 {
            get {
                return ResourceManager.GetString("_AfCMKg-258", resourceCulture);
            }
        }
        
        public static string _AfCMKg_259 {
            get {
                return ResourceManager.GetString("_AfCMKg-259", resourceCulture);
            }
        }
        
        public static string _AfCMKg_260 {
            get {
                return ResourceManager.GetString("_AfCMKg-260", resourceCulture);
            }
        }
        
        public static string _AfCMKg_261 {
            get {
                return ResourceManager.GetString("_AfCMKg-261", resourceCulture);
            }
        }
        
        public static string _AfCMKg_262 {
            get {
                return ResourceManager.GetString("_AfCMKg-262", resourceCulture);
            }
        }
        
        public static string _AfCMKg_263 {
            get {
                return ResourceManager.GetString("_AfCMKg-263", resourceCulture);
            }
        }
        
        public static string _AfCMKg_264 {
            get {
                return ResourceManager.GetString("_AfCMKg-264", resourceCulture);
            }
        }
        
        public static string _AfCMKg_265 {
            get {
                return ResourceManager.GetString("_AfCMKg-265", resourceCulture);
            }
        }
        
        public static string _AfCMKg_266 {
            get {
                return ResourceManager.GetString("_AfCMKg-266", resourceCulture);
            }
        }
        
        public static string _AfCMKg_267 {
            get {
                return ResourceManager.GetString("_AfCMKg-267", resourceCulture);
            }
        }
        
        public static string _AfCMKg_268 {
            get {
                return ResourceManager.GetString("_AfCMKg-268", resourceCulture);
            }
        }
        
        public static string _AfCMKg_269 {
            get {
                return ResourceManager.GetString("_AfCMKg-269", resourceCulture);
            }
        }
        
        public static string _AfCMKg_270 {
            get {
                return ResourceManager.GetString("_AfCMKg-270", resourceCulture);
            }
        }
        
        public static string _AfCMKg_271 {
            get {
                return ResourceManager.GetString("_AfCMKg-271", resourceCulture);
            }
        }
        
        public static string _AfCMKg_272 {
            get {
                return ResourceManager.GetString("_AfCMKg-272", resourceCulture);
            }
        }
        
        public static string _AfCMKg_273 {
            get {
                return ResourceManager.GetString("_AfCMKg-273", resourceCulture);
            }
        }
        
        public static string _AfCMKg_274 {
            get {
                return ResourceManager.GetString("_AfCMKg-274", resourceCulture);
            }
        }
        
        public static string _AfCMKg_275 {
            get {
                return ResourceManager.GetString("_AfCMKg-275", resourceCulture);
            }
        }
        
        public static string _AfCMKg_276 {
            get {
                return ResourceManager.GetString("_AfCMKg-276", resourceCulture);
            }
        }
        
        public static string _AfCMKg_277 {
            get {
                return ResourceManager.GetString("_AfCMKg-277", resourceCulture);
            }
        }
        
        public static string _AfCMKg_278 {
            get {
                return ResourceManager.GetString("_AfCMKg-278", resourceCulture);
            }
        }
        
        public static string _AfCMKg_279 {
            get {
                return ResourceManager.GetString("_AfCMKg-279", resourceCulture);
            }
        }
        
        public static string _AfCMKg_280 {
            get {
                return ResourceManager.GetString("_AfCMKg-280", resourceCulture);
            }
        }
        
        public static string _AfCMKg_281 {
            get {
                return ResourceManager.GetString("_AfCMKg-281", resourceCulture);
            }
        }
        
        public static string _AmiS4w_282 {
            get {
                return ResourceManager.GetString("_AmiS4w-282", resourceCulture);
            }
        }
        
        public static string _AVPF0g_5 {
            get {
                return ResourceManager.GetString("_AVPF0g-5", resourceCulture);
            }
        }
        
        public static string _AVPF1Q_6 {
            get {
                return ResourceManager.GetString("_AVPF1Q-6", resourceCulture);
            }
        }
        
        public static string _AVPF2Q_7 {
            get {
                return ResourceManager.GetString("_AVPF2Q-7", resourceCulture);
            }
        }
        
        public static string _AVPF3A_8 {
            get {
                return ResourceManager.GetString("_AVPF3A-8", resourceCulture);
            }
        }
        
        public static string _AVPF3g_9 {
            get {
                return ResourceManager.GetString("_AVPF3g-9", resourceCulture);
            }
        }
        
        public static string _AVPF5A_10 {
            get {
                return ResourceManager.GetString("_AVPF5A-10", resourceCulture);
            }
        }
        
        public static string _AVPF5w_11 {
            get {
                return ResourceManager.GetString("_AVPF5w-11", resourceCulture);
            }
        }
        
        public static string _AVPF6Q_12 {
            get {
                return ResourceManager.GetString("_AVPF6Q-12", resourceCulture);
            }
        }
        
        public static string _AVPFvQ_1 {
            get {
                return ResourceManager.GetString("_AVPFvQ-1", resourceCulture);
            }
        }
        
        public static string _AVPFxQ_2 {
            get {
                return ResourceManager.GetString("_AVPFxQ-2", resourceCulture);
            }
        }
        
        public static string _AVPFyg_3 {
            get {
                return ResourceManager.GetString("_AVPFyg-3", resourceCulture);
            }
        }
        
        public static string _AVPFzA_4 {
            get {
                return ResourceManager.GetString("_AVPFzA-4", resourceCulture);
            }
        }
        
        public static string _AVPG_g_25 {
            get {
                return ResourceManager.GetString("_AVPG_g-25", resourceCulture);
            }
        }
        
        public static string _AVPG6g_20 {
            get {
                return ResourceManager.GetString("_AVPG6g-20", resourceCulture);
            }
        }
        
        public static string _AVPG7A_21 {
            get {
                return ResourceManager.GetString("_AVPG7A-21", resourceCulture);
            }
        }
        
        public static string _AVPG7w_22 {
            get {
                return ResourceManager.GetString("_AVPG7w-22", resourceCulture);
            }
        }
        
        public static string _AVPG8Q_23 {
            get {
                return ResourceManager.GetString("_AVPG8Q-23", resourceCulture);
            }
        }
        
        public static string _AVPG9Q_24 {
            get {
                return ResourceManager.GetString("_AVPG9Q-24", resourceCulture);
            }
        }
        
        public static string _AVPGBA_13 {
            get {
                return ResourceManager.GetString("_AVPGBA-13", resourceCulture);
            }
        }
        
        public static string _AVPGCg_14 {
            get {
                return ResourceManager.GetString("_AVPGCg-14", resourceCulture);
            }
        }
        
        public static string _AVPGjQ_19 {
            get {
                return ResourceManager.GetString("_AVPGjQ-19", resourceCulture);
            }
        }
        
        public static string _AVPGRg_15 {
            get {
                return ResourceManager.GetString("_AVPGRg-15", resourceCulture);
            }
        }
        
        public static string _AVPGUw_16 {
            get {
                return ResourceManager.GetString("_AVPGUw-16", resourceCulture);
            }
        }
        
        public static string _AVPGVA_17 {
            get {
                return ResourceManager.GetString("_AVPGVA-17", resourceCulture);
            }
        }
        
        public static string _AVPGVQ_18 {
            get {
                return ResourceManager.GetString("_AVPGVQ-18", resourceCulture);
            }
        }
        
        public static string _AVPH0Q_60 {
            get {
                return ResourceManager.GetString("_AVPH0Q-60", resourceCulture);
            }
        }
        
        public static string _AVPH1Q_61 {
            get {
                return ResourceManager.GetString("_AVPH1Q-61", resourceCulture);
            }
        }
        
        public static string _AVPH2w_62 {
            get {
                return ResourceManager.GetString("_AVPH2w-62", resourceCulture);
            }
        }
        
        public static string _AVPHAQ_26 {
            get {
                return ResourceManager.GetString("_AVPHAQ-26", resourceCulture);
            }
        }
        
        public static string _AVPHaQ_44 {
            get {
                return ResourceManager.GetString("_AVPHaQ-44", resourceCulture);
            }
        }
        
        public static string _AVPHAw_27 {
            get {
                return ResourceManager.GetString("_AVPHAw-27", resourceCulture);
            }
        }
        
        public static string _AVPHbA_45 {
            get {
                return ResourceManager.GetString("_AVPHbA-45", resourceCulture);
            }
        }
        
        public static string _AVPHbg_46 {
            get {
                return ResourceManager.GetString("_AVPHbg-46", resourceCulture);
            }
        }
        
        public static string _AVPHCQ_28 {
            get {
                return ResourceManager.GetString("_AVPHCQ-28", resourceCulture);
            }
        }
        
        public static string _AVPHcQ_47 {
            get {
                return ResourceManager.GetString("_AVPHcQ-47", resourceCulture);
            }
        }
        
        public static string _AVPHDQ_29 {
            get {
                return ResourceManager.GetString("_AVPHDQ-29", resourceCulture);
            }
        }
        
        public static string _AVPHdQ_48 {
            get {
                return ResourceManager.GetString("_AVPHdQ-48", resourceCulture);
            }
        }
        
        public static string _AVPHeA_49 {
            get {
                return ResourceManager.GetString("_AVPHeA-49", resourceCulture);
            }
        }
        
        public static string _AVPHew_50 {
            get {
                return ResourceManager.GetString("_AVPHew-50", resourceCulture);
            }
        }
        
        public static string _AVPHJw_30 {
            get {
                return ResourceManager.GetString("_AVPHJw-30", resourceCulture);
            }
        }
        
        public static string _AVPHKQ_31 {
            get {
                return ResourceManager.GetString("_AVPHKQ-31", resourceCulture);
            }
        }
        
        public static string _AVPHPA_33 {
            get {
                return ResourceManager.GetString("_AVPHPA-33", resourceCulture);
            }
        }
        
        public static string _AVPHPg_34 {
            get {
                return ResourceManager.GetString("_AVPHPg-34", resourceCulture);
            }
        }
        
        public static string _AVPHpw_51 {
            get {
                return ResourceManager.GetString("_AVPHpw-51", resourceCulture);
            }
        }
        
        public static string _AVPHRQ_35 {
            get {
                return ResourceManager.GetString("_AVPHRQ-35", resourceCulture);
            }
        }
        
        public static string _AVPHSA_36 {
            get {
                return ResourceManager.GetString("_AVPHSA-36", resourceCulture);
            }
        }
        
        public static string _AVPHsg_52 {
            get {
                return ResourceManager.GetString("_AVPHsg-52", resourceCulture);
            }
        }
        
        public static string _AVPHtg_54 {
            get {
                return ResourceManager.GetString("_AVPHtg-54", resourceCulture);
            }
        }
        
        public static string _AVPHtQ_53 {
            get {
                return ResourceManager.GetString("_AVPHtQ-53", resourceCulture);
            }
        }
        
        public static string _AVPHTw_37 {
            get {
                return ResourceManager.GetString("_AVPHTw-37", resourceCulture);
            }
        }
        
        public static string _AVPHVQ_38 {
            get {
                return ResourceManager.GetString("_AVPHVQ-38", resourceCulture);
            }
        }
        
        public static string _AVPHvQ_55 {
            get {
                return ResourceManager.GetString("_AVPHvQ-55", resourceCulture);
            }
        }
        
        public static string _AVPHWw_39 {
            get {
                return ResourceManager.GetString("_AVPHWw-39", resourceCulture);
            }
        }
        
        public static string _AVPHxA_56 {
            get {
                return ResourceManager.GetString("_AVPHxA-56", resourceCulture);
            }
        }
        
        public static string _AVPHxQ_57 {
            get {
                return ResourceManager.GetString("_AVPHxQ-57", resourceCulture);
            }
        }
        
        public static string _AVPHxw_58 {
            get {
                return ResourceManager.GetString("_AVPHxw-58", resourceCulture);
            }
        }
        
        public static string _AVPHYA_40 {
            get {
                return ResourceManager.GetString("_AVPHYA-40", resourceCulture);
            }
        }
        
        public static string _AVPHyA_59 {
            get {
                return ResourceManager.GetString("_AVPHyA-59", resourceCulture);
            }
        }
        
        public static string _AVPHYA_60 {
            get {
                return ResourceManager.GetString("_AVPHYA-60", resourceCulture);
            }
        }
        
        public static string _AVPHYg_41 {
            get {
                return ResourceManager.GetString("_AVPHYg-41", resourceCulture);
            }
        }
        
        public static string _AVPHZA_42 {
            get {
                return ResourceManager.GetString("_AVPHZA-42", resourceCulture);
            }
        }
        
        public static string _AVPHZw_43 {
            get {
                return ResourceManager.GetString("_AVPHZw-43", resourceCulture);
            }
        }
        
        public static string _AVPI_Q_107 {
            get {
                return ResourceManager.GetString("_AVPI_Q-107", resourceCulture);
            }
        }
        
        public static string _AVPI1Q_94 {
            get {
                return ResourceManager.GetString("_AVPI1Q-94", resourceCulture);
            }
        }
        
        public static string _AVPI2A_95 {
            get {
                return ResourceManager.GetString("_AVPI2A-95", resourceCulture);
            }
        }
        
        public static string _AVPI2g_96 {
            get {
                return ResourceManager.GetString("_AVPI2g-96", resourceCulture);
            }
        }
        
        public static string _AVPI3Q_97 {
            get {
                return ResourceManager.GetString("_AVPI3Q-97", resourceCulture);
            }
        }
        
        public static string _AVPI6A_98 {
            get {
                return ResourceManager.GetString("_AVPI6A-98", resourceCulture);
            }
        }
        
        public static string _AVPI6w_99 {
            get {
                return ResourceManager.GetString("_AVPI6w-99", resourceCulture);
            }
        }
        
        public static string _AVPI7g_100 {
            get {
                return ResourceManager.GetString("_AVPI7g-100", resourceCulture);
            }
        }
        
        public static string _AVPI8A_101 {
            get {
                return ResourceManager.GetString("_AVPI8A-101", resourceCulture);
            }
        }
        
        public static string _AVPI8Q_102 {
            get {
                return ResourceManager.GetString("_AVPI8Q-102", resourceCulture);
            }
        }
        
        public static string _AVPI9A_103 {
            get {
                return ResourceManager.GetString("_AVPI9A-103", resourceCulture);
            }
        }
        
        public static string _AVPI9w_104 {
            get {
                return ResourceManager.GetString("_AVPI9w-104", resourceCulture);
            }
        }
        
        public static string _AVPIBA_63 {
            get {
                return ResourceManager.GetString("_AVPIBA-63", resourceCulture);
            }
        }
        
        public static string _AVPICQ_64 {
            get {
                return ResourceManager.GetString("_AVPICQ-64", resourceCulture);
            }
        }
        
        public static string _AVPIDA_65 {
            get {
                return ResourceManager.GetString("_AVPIDA-65", resourceCulture);
            }
        }
        
        public static string _AVPIdA_80 {
            get {
                return ResourceManager.GetString("_AVPIdA-80", resourceCulture);
            }
        }
        
        public static string _AVPIeA_81 {
            get {
                return ResourceManager.GetString("_AVPIeA-81", resourceCulture);
            }
        }
        
        public static string _AVPIEQ_66 {
            get {
                return ResourceManager.GetString("_AVPIEQ-66", resourceCulture);
            }
        }
        
        public static string _AVPIgQ_82 {
            get {
                return ResourceManager.GetString("_AVPIgQ-82", resourceCulture);
            }
        }
        
        public static string _AVPIhg_83 {
            get {
                return ResourceManager.GetString("_AVPIhg-83", resourceCulture);
            }
        }
        
        public static string _AVPIJw_67 {
            get {
                return ResourceManager.GetString("_AVPIJw-67", resourceCulture);
            }
        }
        
        public static string _AVPIkw_84 {
            get {
                return ResourceManager.GetString("_AVPIkw-84", resourceCulture);
            }
        }
        
        public static string _AVPIlg_85 {
            get {
                return ResourceManager.GetString("_AVPIlg-85", resourceCulture);
            }
        }
        
        public static string _AVPILw_68 {
            get {
                return ResourceManager.GetString("_AVPILw-68", resourceCulture);
            }
        }
        
        public static string _AVPImQ_86 {
            get {
                return ResourceManager.GetString("_AVPImQ-86", resourceCulture);
            }
        }
        
        public static string _AVPINA_69 {
            get {
                return ResourceManager.GetString("_AVPINA-69", resourceCulture);
            }
        }
        
        public static string _AVPInA_87 {
            get {
                return ResourceManager.GetString("_AVPInA-87", resourceCulture);
            }
        }
        
        public static string _AVPINg_70 {
            get {
                return ResourceManager.GetString("_AVPINg-70", resourceCulture);
            }
        }
        
        public static string _AVPInw_88 {
            get {
                return ResourceManager.GetString("_AVPInw-88", resourceCulture);
            }
        }
        
        public static string _AVPIOg_71 {
            get {
                return ResourceManager.GetString("_AVPIOg-71", resourceCulture);
            }
        }
        
        public static string _AVPIPQ_72 {
            get {
                return ResourceManager.GetString("_AVPIPQ-72", resourceCulture);
            }
        }
        
        public static string _AVPISg_73 {
            get {
                return ResourceManager.GetString("_AVPISg-73", resourceCulture);
            }
        }
        
        public static string _AVPItg_90 {
            get {
                return ResourceManager.GetString("_AVPItg-90", resourceCulture);
            }
        }
        
        public static string _AVPItg_91 {
            get {
                return ResourceManager.GetString("_AVPItg-91", resourceCulture);
            }
        }
        
        public static string _AVPItQ_89 {
            get {
                return ResourceManager.GetString("_AVPItQ-89", resourceCulture);
            }
        }
        
        public static string _AVPIUQ_74 {
            get {
                return ResourceManager.GetString("_AVPIUQ-74", resourceCulture);
            }
        }
        
        public static string _AVPIVA_75 {
            get {
                return ResourceManager.GetString("_AVPIVA-75", resourceCulture);
            }
        }
        
        public static string _AVPIVg_76 {
            get {
                return ResourceManager.GetString("_AVPIVg-76", resourceCulture);
            }
        }
        
        public static string _AVPIWA_77 {
            get {
                return ResourceManager.GetString("_AVPIWA-77", resourceCulture);
            }
        }
        
        public static string _AVPIXA_78 {
            get {
                return ResourceManager.GetString("_AVPIXA-78", resourceCulture);
            }
        }
        
        public static string _AVPIXg_79 {
            get {
                return ResourceManager.GetString("_AVPIXg-79", resourceCulture);
            }
        }
        
        public static string _AVPIyA_92 {
            get {
                return ResourceManager.GetString("_AVPIyA-92", resourceCulture);
            }
        }
        
        public static string _AVPIzQ_93 {
            get {
                return ResourceManager.GetString("_AVPIzQ-93", resourceCulture);
            }
        }
        
        public static string _AVPJaw_111 {
            get {
                return ResourceManager.GetString("_AVPJaw-111", resourceCulture);
            }
        }
        
        public static string _AVPJbw_112 {
            get {
                return ResourceManager.GetString("_AVPJbw-112", resourceCulture);
            }
        }
        
        public static string _AVPJcA_113 {
            get {
                return ResourceManager.GetString("_AVPJcA-113", resourceCulture);
            }
        }
        
        public static string _AVPJdA_114 {
            get {
                return ResourceManager.GetString("_AVPJdA-114", resourceCulture);
            }
        }
        
        public static string _AVPJdA_115 {
            get {
                return ResourceManager.GetString("_AVPJdA-115", resourceCulture);
            }
        }
        
        public static string _AVPJdQ_116 {
            get {
                return ResourceManager.GetString("_AVPJdQ-116", resourceCulture);
            }
        }
        
        public static string _AVPJDw_108 {
            get {
                return ResourceManager.GetString("_AVPJDw-108", resourceCulture);
            }
        }
        
        public static string _AVPJdw_117 {
            get {
                return ResourceManager.GetString("_AVPJdw-117", resourceCulture);
            }
        }
        
        public static string _AVPJEg_109 {
            get {
                return ResourceManager.GetString("_AVPJEg-109", resourceCulture);
            }
        }
        
        public static string _AVPJeg_118 {
            get {
                return ResourceManager.GetString("_AVPJeg-118", resourceCulture);
            }
        }
        
        public static string _AVPJfQ_119 {
            get {
                return ResourceManager.GetString("_AVPJfQ-119", resourceCulture);
            }
        }
        
        public static string _AVPJfw_120 {
            get {
                return ResourceManager.GetString("_AVPJfw-120", resourceCulture);
            }
        }
        
        public static string _AVPJgw_121 {
            get {
                return ResourceManager.GetString("_AVPJgw-121", resourceCulture);
            }
        }
        
        public static string _AVPJhg_123 {
            get {
                return ResourceManager.GetString("_AVPJhg-123", resourceCulture);
            }
        }
        
        public static string _AVPJhQ_122 {
            get {
                return ResourceManager.GetString("_AVPJhQ-122", resourceCulture);
            }
        }
        
        public static string _AVPJhw_124 {
            get {
                return ResourceManager.GetString("_AVPJhw-124", resourceCulture);
            }
        }
        
        public static string _AVPJig_125 {
            get {
                return ResourceManager.GetString("_AVPJig-125", resourceCulture);
            }
        }
        
        public static string _AVPJjQ_126 {
            get {
                return ResourceManager.GetString("_AVPJjQ-126", resourceCulture);
            }
        }
        
        public static string _AVPJlA_127 {
            get {
                return ResourceManager.GetString("_AVPJlA-127", resourceCulture);
            }
        }
        
        public static string _AVPJmA_128 {
            get {
                return ResourceManager.GetString("_AVPJmA-128", resourceCulture);
            }
        }
        
        public static string _AVPJNQ_110 {
            get {
                return ResourceManager.GetString("_AVPJNQ-110", resourceCulture);
            }
        }
        
        public static string _AVPJoQ_129 {
            get {
                return ResourceManager.GetString("_AVPJoQ-129", resourceCulture);
            }
        }
        
        public static string _AVS76Q_133 {
            get {
                return ResourceManager.GetString("_AVS76Q-133", resourceCulture);
            }
        }
        
        public static string _AVS77A_134 {
            get {
                return ResourceManager.GetString("_AVS77A-134", resourceCulture);
            }
        }
        
        public static string _AVS77g_135 {
            get {
                return ResourceManager.GetString("_AVS77g-135", resourceCulture);
            }
        }
        
        public static string _AVS7iA_131 {
            get {
                return ResourceManager.GetString("_AVS7iA-131", resourceCulture);
            }
        }
        
        public static string _AVS7ww_132 {
            get {
                return ResourceManager.GetString("_AVS7ww-132", resourceCulture);
            }
        }
        
        public static string _AVS8jA_153 {
            get {
                return ResourceManager.GetString("_AVS8jA-153", resourceCulture);
            }
        }
        
        public static string _AVS8jw_154 {
            get {
                return ResourceManager.GetString("_AVS8jw-154", resourceCulture);
            }
        }
        
        public static string _AVS8kA_155 {
            get {
                return ResourceManager.GetString("_AVS8kA-155", resourceCulture);
            }
        }
        
        public static string _AVS8Lw_136 {
            get {
                return ResourceManager.GetString("_AVS8Lw-136", resourceCulture);
            }
        }
        
        public static string _AVS8Mg_137 {
            get {
                return ResourceManager.GetString("_AVS8Mg-137", resourceCulture);
            }
        }
        
        public static string _AVS8OA_138 {
            get {
                return ResourceManager.GetString("_AVS8OA-138", resourceCulture);
            }
        }
        
        public static string _AVS8Og_139 {
            get {
                return ResourceManager.GetString("_AVS8Og-139", resourceCulture);
            }
        }
        
        public static string _AVS8Ow_140 {
            get {
                return ResourceManager.GetString("_AVS8Ow-140", resourceCulture);
            }
        }
        
        public static string _AVS8PQ_141 {
            get {
                return ResourceManager.GetString("_AVS8PQ-141", resourceCulture);
            }
        }
        
        public static string _AVS8Pw_142 {
            get {
                return ResourceManager.GetString("_AVS8Pw-142", resourceCulture);
            }
        }
        
        public static string _AVS8Qg_143 {
            get {
                return ResourceManager.GetString("_AVS8Qg-143", resourceCulture);
            }
        }
        
        public static string _AVS8RA_144 {
            get {
                return ResourceManager.GetString("_AVS8RA-144", resourceCulture);
            }
        }
        
        public static string _AVS8sA_156 {
            get {
                return ResourceManager.GetString("_AVS8sA-156", resourceCulture);
            }
        }
        
        public static string _AVS8SQ_145 {
            get {
                return ResourceManager.GetString("_AVS8SQ-145", resourceCulture);
            }
        }
        
        public static string _AVS8TA_146 {
            get {
                return ResourceManager.GetString("_AVS8TA-146", resourceCulture);
            }
        }
        
        public static string _AVS8tw_157 {
            get {
                return ResourceManager.GetString("_AVS8tw-157", resourceCulture);
            }
        }
        
        public static string _AVS8UQ_147 {
            get {
                return ResourceManager.GetString("_AVS8UQ-147", resourceCulture);
            }
        }
        
        public static string _AVS8vA_158 {
            get {
                return ResourceManager.GetString("_AVS8vA-158", resourceCulture);
            }
        }
        
        public static string _AVS8VQ_148 {
            get {
                return ResourceManager.GetString("_AVS8VQ-148", resourceCulture);
            }
        }
        
        public static string _AVS8vw_159 {
            get {
                return ResourceManager.GetString("_AVS8vw-159", resourceCulture);
            }
        }
        
        public static string _AVS8WA_149 {
            get {
                return ResourceManager.GetString("_AVS8WA-149", resourceCulture);
            }
        }
        
        public static string _AVS8Ww_150 {
            get {
                return ResourceManager.GetString("_AVS8Ww-150", resourceCulture);
            }
        }
        
        public static string _AVS8Xg_151 {
            get {
                return ResourceManager.GetString("_AVS8Xg-151", resourceCulture);
            }
        }
        
        public static string _AVS8YQ_152 {
            get {
                return ResourceManager.GetString("_AVS8YQ-152", resourceCulture);
            }
        }
        
        public static string _AVS9_A_186 {
            get {
                return ResourceManager.GetString("_AVS9_A-186", resourceCulture);
            }
        }
        
        public static string _AVS9_g_187 {
            get {
                return ResourceManager.GetString("_AVS9_g-187", resourceCulture);
            }
        }
        
        public static string _AVS9_w_188 {
            get {
                return ResourceManager.GetString("_AVS9_w-188", resourceCulture);
            }
        }
        
        public static string _AVS90w_169 {
            get {
                return ResourceManager.GetString("_AVS90w-169", resourceCulture);
            }
        }
        
        public static string _AVS91A_170 {
            get {
                return ResourceManager.GetString("_AVS91A-170", resourceCulture);
            }
        }
        
        public static string _AVS91g_171 {
            get {
                return ResourceManager.GetString("_AVS91g-171", resourceCulture);
            }
        }
        
        public static string _AVS92A_172 {
            get {
                return ResourceManager.GetString("_AVS92A-172", resourceCulture);
            }
        }
        
        public static string _AVS93A_173 {
            get {
                return ResourceManager.GetString("_AVS93A-173", resourceCulture);
            }
        }
        
        public static string _AVS93Q_174 {
            get {
                return ResourceManager.GetString("_AVS93Q-174", resourceCulture);
            }
        }
        
        public static string _AVS94g_176 {
            get {
                return ResourceManager.GetString("_AVS94g-176", resourceCulture);
            }
        }
        
        public static string _AVS94Q_175 {
            get {
                return ResourceManager.GetString("_AVS94Q-175", resourceCulture);
            }
        }
        
        public static string _AVS94w_177 {
            get {
                return ResourceManager.GetString("_AVS94w-177", resourceCulture);
            }
        }
        
        public static string _AVS95A_178 {
            get {
                return ResourceManager.GetString("_AVS95A-178", resourceCulture);
            }
        }
        
        public static string _AVS97g_179 {
            get {
                return ResourceManager.GetString("_AVS97g-179", resourceCulture);
            }
        }
        
        public static string _AVS99A_180 {
            get {
                return ResourceManager.GetString("_AVS99A-180", resourceCulture);
            }
        }
        
        public static string _AVS99g_181 {
            get {
                return ResourceManager.GetString("_AVS99g-181", resourceCulture);
            }
        }
        
        public static string _AVS9Gw_160 {
            get {
                return ResourceManager.GetString("_AVS9Gw-160", resourceCulture);
            }
        }
        
        public static string _AVS9Iw_161 {
            get {
                return ResourceManager.GetString("_AVS9Iw-161", resourceCulture);
            }
        }
        
        public static string _AVS9jQ_165 {
            get {
                return ResourceManager.GetString("_AVS9jQ-165", resourceCulture);
            }
        }
        
        public static string _AVS9kg_166 {
            get {
                return ResourceManager.GetString("_AVS9kg-166", resourceCulture);
            }
        }
        
        public static string _AVS9qA_167 {
            get {
                return ResourceManager.GetString("_AVS9qA-167", resourceCulture);
            }
        }
        
        public static string _AVS9RQ_162 {
            get {
                return ResourceManager.GetString("_AVS9RQ-162", resourceCulture);
            }
        }
        
        public static string _AVS9Sw_163 {
            get {
                return ResourceManager.GetString("_AVS9Sw-163", resourceCulture);
            }
        }
        
        public static string _AVS9Ug_164 {
            get {
                return ResourceManager.GetString("_AVS9Ug-164", resourceCulture);
            }
        }
        
        public static string _AVS9vw_168 {
            get {
                return ResourceManager.GetString("_AVS9vw-168", resourceCulture);
            }
        }
        
        public static string _AVTPJQ_460 {
            get {
                return ResourceManager.GetString("_AVTPJQ-460", resourceCulture);
            }
        }
        
        public static string _AVTPRA_462 {
            get {
                return ResourceManager.GetString("_AVTPRA-462", resourceCulture);
            }
        }
        
        public static string _AVTPSg_463 {
            get {
                return ResourceManager.GetString("_AVTPSg-463", resourceCulture);
            }
        }
        
        public static string _AVTPTQ_464 {
            get {
                return ResourceManager.GetString("_AVTPTQ-464", resourceCulture);
            }
        }
        
        public static string _AVTPUA_465 {
            get {
                return ResourceManager.GetString("_AVTPUA-465", resourceCulture);
            }
        }
        
        public static string _AVTPUQ_466 {
            get {
                return ResourceManager.GetString("_AVTPUQ-466", resourceCulture);
            }
        }
        
        public static string _BBUHrA_285 {
            get {
                return ResourceManager.GetString("_BBUHrA-285", resourceCulture);
            }
        }
        
        public static string _BKi8RA_287 {
            get {
                return ResourceManager.GetString("_BKi8RA-287", resourceCulture);
            }
        }
        
        public static string _BMLXtg_288 {
            get {
                return ResourceManager.GetString("_BMLXtg-288", resourceCulture);
            }
        }
        
        public static string _BShIaQ_289 {
            get {
                return ResourceManager.GetString("_BShIaQ-289", resourceCulture);
            }
        }
        
        public static string _BSn8tb_296 {
            get {
                return ResourceManager.GetString("_BSn8tb-296", resourceCulture);
            }
        }
        
        public static string _BSn8tb_297 {
            get {
                return ResourceManager.GetString("_BSn8tb-297", resourceCulture);
            }
        }
        
        public static string _BSn8tb_298 {
            get {
                return ResourceManager.GetString("_BSn8tb-298", resourceCulture);
            }
        }
        
        public static string _BSn8tk_297 {
            get {
                return ResourceManager.GetString("_BSn8tk-297", resourceCulture);
            }
        }
        
        public static string _BSn8tm_300 {
            get {
                return ResourceManager.GetString("_BSn8tm-300", resourceCulture);
            }
        }
        
        public static string _BSn8tn_297 {
            get {
                return ResourceManager.GetString("_BSn8tn-297", resourceCulture);
            }
        }
        
        public static string _BSn8tp_299 {
            get {
                return ResourceManager.GetString("_BSn8tp-299", resourceCulture);
            }
        }
        
        public static string _BSn8vb_301 {
            get {
                return ResourceManager.GetString("_BSn8vb-301", resourceCulture);
            }
        }
        
        public static string _BSn8vm_294 {
            get {
                return ResourceManager.GetString("_BSn8vm-294", resourceCulture);
            }
        }
        
        public static string _BSn8vn_295 {
            get {
                return ResourceManager.GetString("_BSn8vn-295", resourceCulture);
            }
        }
        
        public static string _BSn8vn_296 {
            get {
                return ResourceManager.GetString("_BSn8vn-296", resourceCulture);
            }
        }
        
        public static string _BSn8xc_298 {
            get {
                return ResourceManager.GetString("_BSn8xc-298", resourceCulture);
            }
        }
        
        public static string _BSnlbw_293 {
            get {
                return ResourceManager.GetString("_BSnlbw-293", resourceCulture);
            }
        }
        
        public static string _BSnLFg_291 {
            get {
                return ResourceManager.GetString("_BSnLFg-291", resourceCulture);
            }
        }
        
        public static string _BSnLGg_292 {
            get {
                return ResourceManager.GetString("_BSnLGg-292", resourceCulture);
            }
        }
        
        public static string _ClMsg_1 {
            get {
                return ResourceManager.GetString("_ClMsg-1", resourceCulture);
            }
        }
        
        public static string _Btz8tb_298 {
            get {
                return ResourceManager.GetString("_Btz8tb-298", resourceCulture);
            }
        }
        
        public static string _Installwizard_0 {
            get {
                return ResourceManager.GetString("_Installwizard-0", resourceCulture);
            }
        }
        
        public static string _LKAuth_0 {
            get {
                return ResourceManager.GetString("_LKAuth-0", resourceCulture);
            }
        }
        
        public static string _LKAuth_1 {
            get {
                return ResourceManager.GetString("_LKAuth-1", resourceCulture);
            }
        }
        
        public static string _LKAuth_2 {
            get {
                return ResourceManager.GetString("_LKAuth-2", resourceCulture);
            }
        }
        
        public static string _LKAuth_3 {
            get {
                return ResourceManager.GetString("_LKAuth-3", resourceCulture);
            }
        }
        
        public static string _LKAuth_4 {
            get {
                return ResourceManager.GetString("_LKAuth-4", resourceCulture);
            }
        }
        
        public static string _what_subscription_gives_url {
            get {
                return ResourceManager.GetString("_what_subscription_gives_url", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
