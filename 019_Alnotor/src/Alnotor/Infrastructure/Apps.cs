using System;
using System.Collections.Generic;
using System.Reflection;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Приложение платформы (вид базы).
    /// </summary>
    public class App
    {
        public App(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Коды приложений для установщика клиента.
    /// </summary>
    public enum AppCode
    {
        Moblie = 1,
        MoblieFuul = 2,
        TSD = 3,
        TSDFuul = 4
    }

    /// <summary>
    /// Известные приложения платформы.
    /// </summary>
    public static class Apps
    {
        public static readonly App RetailMini = new App("RetailMini", "Retail Mini");
        public static readonly App RetailBase = new App("RetailBase", "Retail Base");
        public static readonly App RetailFull = new App("RetailFull", "Retail Full");
        public static readonly App RetailAdv = new App("RetailAdv", "Retail Advanced");
        public static readonly App ExpressMini = new App("ExpressMini", "Express Mini");
        public static readonly App ExpressBase = new App("ExpressBase", "Express Base");
        public static readonly App ExpressAdv = new App("ExpressAdv", "Express Advanced");
        public static readonly App Driver1C = new App("Driver1C", "Driver 1C");
        public static readonly App Driver1CWiFi = new App("Driver1CWiFi", "Driver 1C WiFi");
        public static readonly App Driver1CWiFiProf = new App("Driver1CWiFiProf", "Driver 1C WiFi Prof");
        public static readonly App ShoesMarkForeignWH = new App("ShoesMarkForeignWH", "Shoes marking: foreign warehouse");
        public static readonly App ShoesMarkFromScratch = new App("ShoesMarkFromScratch", "Shoes marking: from scratch");
        public static readonly App ShoesMarkFullCycle = new App("ShoesMarkFullCycle", "Shoes marking: full cycle");
        public static readonly App ShoesMarkStickCodes = new App("ShoesMarkStickCodes", "Shoes marking: stick codes");
        public static readonly App ShoesMarkStickCodesOnRemains = new App("ShoesMarkStickCodesOnRemains", "Shoes marking: stick codes on remains");

        public static IEnumerable<App> All
        {
            get
            {
                foreach (FieldInfo f in typeof(Apps).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.FieldType == typeof(App))
                        yield return (App)f.GetValue(null);
                }
            }
        }

        public static App FindById(string id)
        {
            foreach (App app in All)
            {
                if (string.Equals(app.Id, id, StringComparison.OrdinalIgnoreCase))
                    return app;
            }
            return null;
        }
    }
}
