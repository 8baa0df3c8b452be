namespace Alnotor.Infrastructure.CertManager.Multilang {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MultiLang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MultiLang() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.Infrastructure.CertManager.MultiLang", typeof(MultiLang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
        
        public static string _AkOd_A_242 {
            get {
                return ResourceManager.GetString("_AkOd_A-242", resourceCulture);
            }
        }
        
        public static string _AkOdug_240 {
            get {
                return ResourceManager.GetString("_AkOdug-240", resourceCulture);
            }
        }
        
        public static string _AkOdug_241 {
            get {
                return ResourceManager.GetString("_AkOdug-241", resourceCulture);
            }
        }
        
        public static string _AkOe3Q_258 {
            get {
                return ResourceManager.GetString("_AkOe3Q-258", resourceCulture);
            }
        }
        
        public static string _AkOe4g_259 {
            get {
                return ResourceManager.GetString("_AkOe4g-259", resourceCulture);
            }
        }
        
        public static string _AkOe5w_260 {
            get {
                return ResourceManager.GetString("_AkOe5w-260", resourceCulture);
            }
        }
        
        public static string _AkOe6Q_261 {
            get {
                return ResourceManager.GetString("_AkOe6Q-261", resourceCulture);
            }
        }
        
        public static string _AkOeBA_243 {
            get {
                return ResourceManager.GetString("_AkOeBA-243", resourceCulture);
            }
        }
        
        public static string _AkOebA_253 {
            get {
                return ResourceManager.GetString("_AkOebA-253", resourceCulture);
            }
        }
        
        public static string _AkOeCQ_244 {
            get {
                return ResourceManager.GetString("_AkOeCQ-244", resourceCulture);
            }
        }
        
        public static string _AkOeCw_245 {
            get {
                return ResourceManager.GetString("_AkOeCw-245", resourceCulture);
            }
        }
        
        public static string _AkOehg_254 {
            get {
                return ResourceManager.GetString("_AkOehg-254", resourceCulture);
            }
        }
        
        public static string _AkOehw_255 {
            get {
                return ResourceManager.GetString("_AkOehw-255", resourceCulture);
            }
        }
        
        public static string _AkOeLA_246 {
            get {
                return ResourceManager.GetString("_AkOeLA-246", resourceCulture);
            }
        }
        
        public static string _AkOeOA_247 {
            get {
                return ResourceManager.GetString("_AkOeOA-247", resourceCulture);
            }
        }
        
        public static string _AkOeRA_248 {
            get {
                return ResourceManager.GetString("_AkOeRA-248", resourceCulture);
            }
        }
        
        public static string _AkOerQ_256 {
            get {
                return ResourceManager.GetString("_AkOerQ-256", resourceCulture);
            }
        }
        
        public static string _AkOerw_257 {
            get {
                return ResourceManager.GetString("_AkOerw-257", resourceCulture);
            }
        }
        
        public static string _AkOeTg_249 {
            get {
                return ResourceManager.GetString("_AkOeTg-249", resourceCulture);
            }
        }
        
        public static string _AkOeUg_250 {
            get {
                return ResourceManager.GetString("_AkOeUg-250", resourceCulture);
            }
        }
        
        public static string _AkOeVQ_251 {
            get {
                return ResourceManager.GetString("_AkOeVQ-251", resourceCulture);
            }
        }
        
        public static string _AkOeWw_252 {
            get {
                return ResourceManager.GetString("_AkOeWw-252", resourceCulture);
            }
        }
        
        public static string _AkOslw_262 {
            get {
                return ResourceManager.GetString("_AkOslw-262", resourceCulture);
            }
        }
        
        public static string _AkOsmw_263 {
            get {
                return ResourceManager.GetString("_AkOsmw-263", resourceCulture);
            }
        }
        
        public static string _AkOsnw_264 {
            get {
                return ResourceManager.GetString("_AkOsnw-264", resourceCulture);
            }
        }
        
        public static string _AkOsoQ_265 {
            get {
                return ResourceManager.GetString("_AkOsoQ-265", resourceCulture);
            }
        }
        
        public static string _AkOsow_266 {
            get {
                return ResourceManager.GetString("_AkOsow-266", resourceCulture);
            }
        }
        
        public static string _AkOspg_267 {
            get {
                return ResourceManager.GetString("_AkOspg-267", resourceCulture);
            }
        }
        
        public static string _AkOsqA_268 {
            get {
                return ResourceManager.GetString("_AkOsqA-268", resourceCulture);
            }
        }
        
        public static string _AkOsqw_269 {
            get {
                return ResourceManager.GetString("_AkOsqw-269", resourceCulture);
            }
        }
        
        public static string _AkOtdA_271 {
            get {
                return ResourceManager.GetString("_AkOtdA-271", resourceCulture);
            }
        }
        
        public static string _AkOtDw_270 {
            get {
                return ResourceManager.GetString("_AkOtDw-270", resourceCulture);
            }
        }
        
        public static string _AkOthw_272 {
            get {
                return ResourceManager.GetString("_AkOthw-272", resourceCulture);
            }
        }
        
        public static string _AkOtiQ_273 {
            get {
                return ResourceManager.GetString("_AkOtiQ-273", resourceCulture);
            }
        }
        
        public static string _AkOtjA_274 {
            get {
                return ResourceManager.GetString("_AkOtjA-274", resourceCulture);
            }
        }
        
        public static string _AkOtjQ_275 {
            get {
                return ResourceManager.GetString("_AkOtjQ-275", resourceCulture);
            }
        }
        
        public static string _AkOtkQ_276 {
            get {
                return ResourceManager.GetString("_AkOtkQ-276", resourceCulture);
            }
        }
        
        public static string _AkOtkw_277 {
            get {
                return ResourceManager.GetString("_AkOtkw-277", resourceCulture);
            }
        }
        
        public static string _AkOtlA_278 {
            get {
                return ResourceManager.GetString("_AkOtlA-278", resourceCulture);
            }
        }
        
        public static string _AkOtlQ_279 {
            get {
                return ResourceManager.GetString("_AkOtlQ-279", resourceCulture);
            }
        }
        
        public static string _AkOtmA_280 {
            get {
                return ResourceManager.GetString("_AkOtmA-280", resourceCulture);
            }
        }
        
        public static string _AkOtmg_281 {
            get {
                return ResourceManager.GetString("_AkOtmg-281", resourceCulture);
            }
        }
        
        public static string _AkOtpQ_282 {
            get {
                return ResourceManager.GetString("_AkOtpQ-282", resourceCulture);
            }
        }
        
        public static string _AkOtpw_283 {
            get {
                return ResourceManager.GetString("_AkOtpw-283", resourceCulture);
            }
        }
        
        public static string _AkOtsA_284 {
            get {
                return ResourceManager.GetString("_AkOtsA-284", resourceCulture);
            }
        }
        
        public static string _AkOttg_285 {
            get {
                return ResourceManager.GetString("_AkOttg-285", resourceCulture);
            }
        }
        
        public static string _AkOtxg_286 {
            get {
                return ResourceManager.GetString("_AkOtxg-286", resourceCulture);
            }
        }
        
        public static string _AkSt1g_393 {
            get {
                return ResourceManager.GetString("_AkSt1g-393", resourceCulture);
            }
        }
        
        public static string _AkSt2g_395 {
            get {
                return ResourceManager.GetString("_AkSt2g-395", resourceCulture);
            }
        }
        
        public static string _AkSt2Q_394 {
            get {
                return ResourceManager.GetString("_AkSt2Q-394", resourceCulture);
            }
        }
        
        public static string _AkSt3A_396 {
            get {
                return ResourceManager.GetString("_AkSt3A-396", resourceCulture);
            }
        }
        
        public static string _AmiU_A_460 {
            get {
                return ResourceManager.GetString("_AmiU-A-460", resourceCulture);
            }
        }
        
        public static string _AmiU7Q_453 {
            get {
                return ResourceManager.GetString("_AmiU7Q-453", resourceCulture);
            }
        }
        
        public static string _AmiU7w_454 {
            get {
                return ResourceManager.GetString("_AmiU7w-454", resourceCulture);
            }
        }
        
        public static string _AmiU8g_455 {
            get {
                return ResourceManager.GetString("_AmiU8g-455", resourceCulture);
            }
        }
        
        public static string _AmiU8w_456 {
            get {
                return ResourceManager.GetString("_AmiU8w-456", resourceCulture);
            }
        }
        
        public static string _AmiU9g_458 {
            get {
                return ResourceManager.GetString("_AmiU9g-458", resourceCulture);
            }
        }
        
        public static string _AmiU9Q_457 {
            get {
                return ResourceManager.GetString("_AmiU9Q-457", resourceCulture);
            }
        }
        
        public static string _AmiU9w_459 {
            get {
                return ResourceManager.GetString("_AmiU9w-459", resourceCulture);
            }
        }
        
        public static string _AmiVQg_461 {
            get {
                return ResourceManager.GetString("_AmiVQg-461", resourceCulture);
            }
        }
        
        public static string _AmmfEw_463 {
            get {
                return ResourceManager.GetString("_AmmfEw-463", resourceCulture);
            }
        }
        
        public static string _AmmfUA_464 {
            get {
                return ResourceManager.GetString("_AmmfUA-464", resourceCulture);
            }
        }
        
        public static string _Ammp5g_476 {
            get {
                return ResourceManager.GetString("_Ammp5g-476", resourceCulture);
            }
        }
        
        public static string _Ammp5g_477 {
            get {
                return ResourceManager.GetString("_Ammp5g-477", resourceCulture);
            }
        }

        public static string _Ammp5w_478 {
            get {
                return ResourceManager.GetString("_Ammp5w-478", resourceCulture);
            }
        }

        public static string _Ammp6A_479 {
            get {
                return ResourceManager.GetString("_Ammp6A-479", resourceCulture);
            }
        }

        public static string _Ammp6g_480 {
            get {
                return ResourceManager.GetString("_Ammp6g-480", resourceCulture);
            }
        }

        public static string _Ammp7g_482 {
            get {
                return ResourceManager.GetString("_Ammp7g-482", resourceCulture);
            }
        }

        public static string _Ammp7g_483 {
            get {
                return ResourceManager.GetString("_Ammp7g-483", resourceCulture);
            }
        }

        public static string _Ammp7Q_481 {
            get {
                return ResourceManager.GetString("_Ammp7Q-481", resourceCulture);
            }
        }

        public static string _Ammp8A_484 {
            get {
                return ResourceManager.GetString("_Ammp8A-484", resourceCulture);
            }
        }

        public static string _Ammp8A_485 {
            get {
                return ResourceManager.GetString("_Ammp8A-485", resourceCulture);
            }
        }

        public static string _Ammp8g_488 {
            get {
                return ResourceManager.GetString("_Ammp8g-488", resourceCulture);
            }
        }

        public static string _Ammp8Q_486 {
            get {
                return ResourceManager.GetString("_Ammp8Q-486", resourceCulture);
            }
        }

        public static string _Ammp8Q_487 {
            get {
                return ResourceManager.GetString("_Ammp8Q-487", resourceCulture);
            }
        }

        public static string _Ammp9A_489 {
            get {
                return ResourceManager.GetString("_Ammp9A-489", resourceCulture);
            }
        }

        public static string _Ammpdw_465 {
            get {
                return ResourceManager.GetString("_Ammpdw-465", resourceCulture);
            }
        }

        public static string _AmmpeA_466 {
            get {
                return ResourceManager.GetString("_AmmpeA-466", resourceCulture);
            }
        }

        public static string _AmmpeQ_467 {
            get {
                return ResourceManager.GetString("_AmmpeQ-467", resourceCulture);
            }
        }

        public static string _Ammpew_468 {
            get {
                return ResourceManager.GetString("_Ammpew-468", resourceCulture);
            }
        }
        
        public static string _AmmpfA_469 {
            get {
                return ResourceManager.GetString("_AmmpfA-469", resourceCulture);
            }
        }

        public static string _Ammpfg_470 {
            get {
                return ResourceManager.GetString("_Ammpfg-470", resourceCulture);
            }
        }
        
        public static string _AmmpgQ_471 {
            get {
                return ResourceManager.GetString("_AmmpgQ-471", resourceCulture);
            }
        }
        
        public static string _AmmphA_472 {
            get {
                return ResourceManager.GetString("_AmmphA-472", resourceCulture);
            }
        }
        
        public static string _Ammphw_473 {
            get {
                return ResourceManager.GetString("_Ammphw-473", resourceCulture);
            }
        }
        
        public static string _AmmprA_474 {
            get {
                return ResourceManager.GetString("_AmmprA-474", resourceCulture);
            }
        }
        
        public static string _AmmprQ_475 {
            get {
                return ResourceManager.GetString("_AmmprQ-475", resourceCulture);
            }
        }
        
        public static string _AmmqbQ_492 {
            get {
                return ResourceManager.GetString("_AmmqbQ-492", resourceCulture);
            }
        }
        
        public static string _Ammqcw_493 {
            get {
                return ResourceManager.GetString("_Ammqcw-493", resourceCulture);
            }
        }
        
        public static string _Ammqdw_494 {
            get {
                return ResourceManager.GetString("_Ammqdw-494", resourceCulture);
            }
        }
        
        public static string _AmmqMA_490 {
            get {
                return ResourceManager.GetString("_AmmqMA-490", resourceCulture);
            }
        }
        
        public static string _AmmqtA_495 {
            get {
                return ResourceManager.GetString("_AmmqtA-495", resourceCulture);
            }
        }
        
        public static string _AmmquQ_496 {
            get {
                return ResourceManager.GetString("_AmmquQ-496", resourceCulture);
            }
        }
        
        public static string _AmmqZg_491 {
            get {
                return ResourceManager.GetString("_AmmqZg-491", resourceCulture);
            }
        }
        
        public static string _Ammr_Q_524 {
            get {
                return ResourceManager.GetString("_Ammr_Q-524", resourceCulture);
            }
        }
        
        public static string _Ammr_w_523 {
            get {
                return ResourceManager.GetString("_Ammr-w-523", resourceCulture);
            }
        }
        
        public static string _Ammr_w_525 {
            get {
                return ResourceManager.GetString("_Ammr_w-525", resourceCulture);
            }
        }
        
        public static string _Ammr5g_516 {
            get {
                return ResourceManager.GetString("_Ammr5g-516", resourceCulture);
            }
        }
        
        public static string _Ammr6g_517 {
            get {
                return ResourceManager.GetString("_Ammr6g-517", resourceCulture);
            }
        }
        
        public static string _Ammr6g_518 {
            get {
                return ResourceManager.GetString("_Ammr6g-518", resourceCulture);
            }
        }
        
        public static string _Ammr7A_519 {
            get {
                return ResourceManager.GetString("_Ammr7A-519", resourceCulture);
            }
        }
        
        public static string _Ammr9g_520 {
            get {
                return ResourceManager.GetString("_Ammr9g-520", resourceCulture);
            }
        }
        
        public static string _Ammr9g_521 {
            get {
                return ResourceManager.GetString("_Ammr9g-521", resourceCulture);
            }
        }
        
        public static string _Ammr9w_522 {
            get {
                return ResourceManager.GetString("_Ammr9w-522", resourceCulture);
            }
        }
        
        public static string _AmmraA_503 {
            get {
                return ResourceManager.GetString("_AmmraA-503", resourceCulture);
            }
        }
        
        public static string _Ammrbw_504 {
            get {
                return ResourceManager.GetString("_Ammrbw-504", resourceCulture);
            }
        }
        
        public static string _AmmrcA_505 {
            get {
                return ResourceManager.GetString("_AmmrcA-505", resourceCulture);
            }
        }
        
        public static string _Ammrcg_506 {
            get {
                return ResourceManager.GetString("_Ammrcg-506", resourceCulture);
            }
        }
        
        public static string _AmmreA_507 {
            get {
                return ResourceManager.GetString("_AmmreA-507", resourceCulture);
            }
        }
        
        public static string _Ammrew_508 {
            get {
                return ResourceManager.GetString("_Ammrew-508", resourceCulture);
            }
        }
        
        public static string _Ammrfg_510 {
            get {
                return ResourceManager.GetString("_Ammrfg-510", resourceCulture);
            }
        }
        
        public static string _AmmrFQ_497 {
            get {
                return ResourceManager.GetString("_AmmrFQ-497", resourceCulture);
            }
        }
        
        public static string _AmmrfQ_509 {
            get {
                return ResourceManager.GetString("_AmmrfQ-509", resourceCulture);
            }
        }
        
        public static string _AmmrFw_498 {
            get {
                return ResourceManager.GetString("_AmmrFw-498", resourceCulture);
            }
        }
        
        public static string _Ammrfw_511 {
            get {
                return ResourceManager.GetString("_Ammrfw-511", resourceCulture);
            }
        }
        
        public static string _AmmrGA_499 {
            get {
                return ResourceManager.GetString("_AmmrGA-499", resourceCulture);
            }
        }
        
        public static string _AmmrgA_512 {
            get {
                return ResourceManager.GetString("_AmmrgA-512", resourceCulture);
            }
        }
        
        public static string _AmmrgA_513 {
            get {
                return ResourceManager.GetString("_AmmrgA-513", resourceCulture);
            }
        }
        
        public static string _AmmrhQ_514 {
            get {
                return ResourceManager.GetString("_AmmrhQ-514", resourceCulture);
            }
        }
        
        public static string _AmmrnQ_515 {
            get {
                return ResourceManager.GetString("_AmmrnQ-515", resourceCulture);
            }
        }
        
        public static string _AmmrPA_500 {
            get {
                return ResourceManager.GetString("_AmmrPA-500", resourceCulture);
            }
        }
        
        public static string _AmmrPw_501 {
            get {
                return ResourceManager.GetString("_AmmrPw-501", resourceCulture);
            }
        }
        
        public static string _AmmrQA_502 {
            get {
                return ResourceManager.GetString("_AmmrQA-502", resourceCulture);
            }
        }
        
        public static string _AmmuqA_526 {
            get {
                return ResourceManager.GetString("_AmmuqA-526", resourceCulture);
            }
        }
        
        public static string _Ammutg_527 {
            get {
                return ResourceManager.GetString("_Ammutg-527", resourceCulture);
            }
        }
        
        public static string _Ammuvw_528 {
            get {
                return ResourceManager.GetString("_Ammuvw-528", resourceCulture);
            }
        }
        
        public static string _ApJ4Pw__1 {
            get {
                return ResourceManager.GetString("_ApJ4Pw--1", resourceCulture);
            }
        }
        
        public static string _ApJ4Tg__1 {
            get {
                return ResourceManager.GetString("_ApJ4Tg--1", resourceCulture);
            }
        }
        
        public static string _ARxD_A_19__1 {
            get {
                return ResourceManager.GetString("_ARxD-A-19--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_23__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-23--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_25__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-25--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_27__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-27--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_31__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-31--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_33__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-33--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_35__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-35--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_37__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-37--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_39__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-39--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_41__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-41--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_43__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-43--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_45__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-45--1", resourceCulture);
            }
        }
        
        public static string _ARxD_g_47__1 {
            get {
                return ResourceManager.GetString("_ARxD-g-47--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_109__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-109--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_53__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-53--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_55__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-55--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_57__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-57--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_59__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-59--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_61__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-61--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_63__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-63--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_65__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-65--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_67__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-67--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_69__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-69--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_75__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-75--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_85__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-85--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_87__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-87--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_93__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-93--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_95__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-95--1", resourceCulture);
            }
        }
        
        public static string _ARxD_w_97__1 {
            get {
                return ResourceManager.GetString("_ARxD-w-97--1", resourceCulture);
            }
        }
        
        public static string _ARxD9w_1 {
            get {
                return ResourceManager.GetString("_ARxD9w-1", resourceCulture);
            }
        }
        
        public static string _ARxD9w_10 {
            get {
                return ResourceManager.GetString("_ARxD9w-10", resourceCulture);
            }
        }
        
        public static string _ARxD9w_11 {
            get {
                return ResourceManager.GetString("_ARxD9w-11", resourceCulture);
            }
        }
        
        public static string _ARxD9w_12 {
            get {
                return ResourceManager.GetString("_ARxD9w-12", resourceCulture);
            }
        }
        
        public static string _ARxD9w_2 {
            get {
                return ResourceManager.GetString("_ARxD9w-2", resourceCulture);
            }
        }
        
        public static string _ARxD9w_3 {
            get {
                return ResourceManager.GetString("_ARxD9w-3", resourceCulture);
            }
        }
        
        public static string _ARxD9w_4 {
            get {
                return ResourceManager.GetString("_ARxD9w-4", resourceCulture);
            }
        }
        
        public static string _ARxD9w_5 {
            get {
                return ResourceManager.GetString("_ARxD9w-5", resourceCulture);
            }
        }
        
        public static string _ARxD9w_6 {
            get {
                return ResourceManager.GetString("_ARxD9w-6", resourceCulture);
            }
        }
        
        public static string _ARxD9w_7 {
            get {
                return ResourceManager.GetString("_ARxD9w-7", resourceCulture);
            }
        }
        
        public static string _ARxD9w_8 {
            get {
                return ResourceManager.GetString("_ARxD9w-8", resourceCulture);
            }
        }
        
        public static string _ARxD9w_9 {
            get {
                return ResourceManager.GetString("_ARxD9w-9", resourceCulture);
            }
        }
        
        public static string _ARxELg_120 {
            get {
                return ResourceManager.GetString("_ARxELg-120", resourceCulture);
            }
        }

        public static string _ARxEMQ_121 {
            get {
                return ResourceManager.GetString("_ARxEMQ-121", resourceCulture);
            }
        }

        public static string _ARxENw_122 {
            get {
                return ResourceManager.GetString("_ARxENw-122", resourceCulture);
            }
        }

        public static string _ARxENw_123 {
            get {
                return ResourceManager.GetString("_ARxENw-123", resourceCulture);
            }
        }

        public static string _ARxENw_124 {
            get {
                return ResourceManager.GetString("_ARxENw-124", resourceCulture);
            }
        }

        public static string _ARxENw_125 {
            get {
                return ResourceManager.GetString("_ARxENw-125", resourceCulture);
            }
        }

        public static string _ARxENw_126 {
            get {
                return ResourceManager.GetString("_ARxENw-126", resourceCulture);
            }
        }

        public static string _ARxENw_127 {
            get {
                return ResourceManager.GetString("_ARxENw-127", resourceCulture);
            }
        }

        public static string _ARxENw_128 {
            get {
                return ResourceManager.GetString("_ARxENw-128", resourceCulture);
            }
        }

        public static string _ARxENw_129 {
            get {
                return ResourceManager.GetString("_ARxENw-129", resourceCulture);
            }
        }
    }
}
