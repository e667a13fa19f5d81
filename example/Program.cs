// The start: does the host's part for the five mods and plays a short session.
using System;
using System.IO;
using System.Linq;
using Example;
using ModsShop;
using MSCLoader;
using UnityEngine;

World.Build();
var pit = new closepit.closepit();
var loader = new Loader(new BovSound.BovSound(), pit, new Lantern.Lantern(), new SatsumaDigidash.SatsumaDigidash(), new vuMeters.VuMeters());
loader.Load();

Console.WriteLine("-- The car shifts up from gear 1 to 3 at 3800 rpm and 40 speed");
GameObject car = GameObject.Find("SATSUMA(557kg, 248)");
Drivetrain drivetrain = car.GetComponent<Drivetrain>();
drivetrain.rpm = 3800f;
drivetrain.differentialSpeed = 40f;
for (int gear = 1; gear <= 3; gear++)
{
    drivetrain.gear = gear;
    loader.Frame(0.1f);
}
drivetrain.rpm = 2600f;
foreach (var shot in car.GetComponentsInChildren<AudioSource>().SelectMany(source => source.oneShots))
{
    Console.WriteLine($"Clip played: {shot.clip.name} at volume {shot.volumeScale}");
}

Console.WriteLine("-- The player looks at the pit's button and clicks it, twice");
Camera.main.transform.position = new Vector3(-14.7f, 0.845f, 10f);
Camera.main.transform.eulerAngles = new Vector3(0f, 180f, 0f);
for (int click = 0; click < 2; click++)
{
    Input.Press(KeyCode.Mouse0);
    for (int frame = 0; frame < 40; frame++)
    {
        loader.Frame(0.1f);
    }
    Console.WriteLine($"Pit panel at {pit.floor.transform.position}, button tilted to {pit.butt.transform.localEulerAngles.x}");
}

Console.WriteLine($"Lamp at {GameObject.Find("Lamp 1(Clone)")?.transform.position}, light at {GameObject.Find("LightGarage3/Light(Clone)")?.transform.position}");
foreach (ProductDetails product in GameObject.Find("Shop for mods").GetComponent<ShopItem>().Products)
{
    Console.WriteLine($"Shop: {product.productName}, {product.productPrice}");
}
foreach (Mod mod in ModLoader.LoadedMods)
{
    foreach (Settings setting in Settings.Get(mod))
    {
        Console.WriteLine($"{mod.ID} setting: {setting.Name}{(setting.ID == null ? "" : " = " + setting.GetValue())}");
    }
}

loader.Save();
foreach (string file in Directory.GetFiles(Path.Combine(ModLoader.ModsFolder, "Config"), "*", SearchOption.AllDirectories))
{
    Console.WriteLine($"Saved {Path.GetFileName(file)}: {File.ReadAllText(file)}");
}
