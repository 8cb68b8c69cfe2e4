// Stand-in for the game's prefab assets, which the engine's player would load: each is built as plain
// objects with every field its scripts read. Art is blank: meshes, materials and effects have names only.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

static class Prefabs
{
    public static GameObject[] Players, DropItems;
    public static GameObject TutorialTurret, Turret, Tank, Drone, Boss;
    public static GameObject VFX_Click, GuideCategory, GuideButton, UpgradeCard;

    public static readonly string[] Characters = { "Brighid", "BatGuy", "Bellatrix" };
    public static readonly string[] DropItemCodes = { "exp1", "exp2", "exp3", "exp4", "stimpack", "coin", "Magnet" };

    public static void Load()
    {
        Players = System.Array.ConvertAll(Characters, PlayerPrefab);
        DropItems = System.Array.ConvertAll(DropItemCodes, code =>
        {
            GameObject item = Obj("DropItem_" + code).Tagged("DropItem", DropItemLayer);
            item.Capsule(0.3f, 0.6f, true);
            item.Add<DropItemController>().Set("code", code);
            return item;
        });

        TutorialTurret = EnemyPrefab("Turret_Tutorial", EnemyController.EnemyType.Fixed, 10, 0);
        Turret = EnemyPrefab("Turret", EnemyController.EnemyType.FixedAttack, 20, 0);
        Tank = EnemyPrefab("Tank", EnemyController.EnemyType.Track, 50, 3);
        Drone = EnemyPrefab("Drone", EnemyController.EnemyType.Straight, 10, 8);
        GameObject bossDrone = EnemyPrefab("Boss_Drone", EnemyController.EnemyType.Boss_Drone_Straight, 10, 8);
        GameObject shockwave = Obj("VFX_Boss_Attack1");
        shockwave.Capsule(1.5f, 3f, true);
        shockwave.Body(kinematic: true);
        shockwave.Add<Boss_Attack1>().Set("damage", 10f).Set("speed", 10f);
        Boss = EnemyPrefab("Boss", EnemyController.EnemyType.Boss, 3000, 4, 500f, 1.5f);
        Boss.GetComponent<EnemyController>()
            .Set("Prefab_boss_Drone_Straight", bossDrone).Set("Prefab_boss_Turret", Turret).Set("VFX_Boss_Attack1", shockwave);

        VFX_Click = Obj("VFX_Click");
        VFX_Click.Particles(1f, ParticleSystemStopAction.None);

        GuideCategory = UI("Category", null, 0, 0, 1400, 160);
        Text("Text_Category", GuideCategory.transform, "", 0, 60, 1400, 40);
        UI("Buttons", GuideCategory.transform, 0, -20, 1400, 120).Add<HorizontalLayoutGroup>().spacing = 10;
        GuideButton = Image("Button", null, 0, 0, 120, 120).gameObject;
        GuideButton.Add<Button>();
        Image("Item_Image", GuideButton.transform, 0, 10, 80, 80, false);
        Text("Item_Name", GuideButton.transform, "", 0, -45, 120, 30);

        Weapons();
        UpgradeCard = Image("Card", null, 0, 0, 400, 600).gameObject.Tagged("UI_Upgrade");
        Image("ItemImage", UpgradeCard.transform, 0, 150, 200, 200, false);
        Text("Text_ItemName", UpgradeCard.transform, "", 0, 0, 380, 50);
        Text("Text_ItemInfo", UpgradeCard.transform, "", 0, -120, 380, 150);
        Text("Text_ItemNextLevel", UpgradeCard.transform, "", 0, -250, 380, 50);
    }

    /// <summary>A player: body, two hands, the item collector and the targeting plane.</summary>
    static GameObject PlayerPrefab(string character)
    {
        GameObject player = Obj("Player_" + character).Tagged("Player", PlayerLayer);
        player.Body(damping: 10f);
        player.Capsule(0.5f, 2f);
        player.Add<Animator>();
        Transform[] hands = { Obj("Hand_L", player.transform, -0.4f, 1f, 0.3f).transform, Obj("Hand_R", player.transform, 0.4f, 1f, 0.3f).transform };
        GameObject objects = Obj("GameObjects", player.transform);
        GameObject collector = Obj("ItemCollector", objects.transform).Tagged("Untagged", PlayerLayer);
        collector.Capsule(4f, 1f, true).center = Vector3.zero;
        collector.Add<ItemCollector>();
        GameObject plane = Obj("TargetingPlane", objects.transform, 0, 1f, 0).Tagged("TargetingPlane", TargetingPlaneLayer);
        BoxCollider planeCollider = plane.Add<BoxCollider>();
        planeCollider.size = new Vector3(400f, 0.01f, 400f);
        planeCollider.isTrigger = true;
        player.Add<PlayerController>().Set("VFX_StartPositionTransforms", hands).Set("targetingLayer", Mask(TargetingPlaneLayer))
            .Set("groundLayer", Mask(GroundLayer)).Set("enemyLayer", Mask(EnemyLayer));
        return player;
    }

    /// <summary>An enemy: body, collider, hit position and a renderer whose material fades and flashes.</summary>
    static GameObject EnemyPrefab(string name, EnemyController.EnemyType type, float hp, float speed, float mass = 1f, float radius = 0.5f)
    {
        GameObject enemy = Obj(name).Tagged("Enemy", EnemyLayer);
        enemy.Body(mass, type == EnemyController.EnemyType.Boss ? 1f : 5f);
        enemy.Capsule(radius, radius * 4f);
        enemy.Add<Animator>();
        Obj("VFX_HitPosition", enemy.transform, 0, radius * 2f, 0);
        MeshRenderer body = Obj("Body", enemy.transform).Mesh("Enemy_Dissolve");
        EnemyController controller = enemy.Add<EnemyController>();
        controller.enemyType = type;
        controller.hpValue = hp;
        controller.defaultMovementSpeed = controller.movementSpeed = speed;
        controller.Set("renderers", new Renderer[] { body });
        return enemy;
    }

    // ---- WeaponManager's prefabs ----

    /// <summary>WeaponManager's inspector fields: its layers and prefabs.</summary>
    public static readonly Dictionary<string, object> WeaponFields = new Dictionary<string, object>();

    static void Weapons()
    {
        GameObject hit = Obj("VFX_Hit");
        hit.Particles(0.5f, ParticleSystemStopAction.None);
        GameObject explosion = Obj("VFX_Explosion");
        explosion.Particles(1f, ParticleSystemStopAction.None);

        var fields = WeaponFields;
        fields.Clear();
        fields.Set("playerLayer", Mask(PlayerLayer)).Set("enemyLayer", Mask(EnemyLayer)).Set("VFX_Hit", hit)
            .Set("Prefab_Bat", Swing<WeaponScript_Bat_Blue>("Bat", 2.5f))
            .Set("Prefab_IronSlugger", Swing<WeaponScript_Bat_CyanBlue>("IronSlugger", 4f))
            .Set("Prefab_Laser", Laser("Laser")).Set("Prefab_Arachne", Laser("Arachne"))
            .Set("Prefab_SlowPlasma", Field<WeaponScript_SlowPlasma>("SlowPlasma"))
            .Set("Prefab_AbsoluteRealm", Field<WeaponScript_AbsoluteRealm>("AbsoluteRealm"))
            .Set("Prefab_LaserBeam", WeaponTurret<WeaponScript_LaserBeam>("LaserBeam"))
            .Set("Prefab_Spectrometer", WeaponTurret<WeaponScript_Spectrometer>("Spectrometer"))
            .Set("VFX_GreenLazer", Lazer<WeaponScript_Green_Lazer>("GreenLazer"))
            .Set("VFX_RedLazer", Lazer<WeaponScript_Red_Lazer>("RedLazer"))
            .Set("Prefab_Earthquaker", Rings("Earthquaker", 4)).Set("Prefab_Rumble", Rings("Rumble", 6))
            .Set("Prefab_DroneA", WeaponDrone<WeaponScript_DroneA>("DroneA", true)).Set("Prefab_DroneX", WeaponDrone<WeaponScript_DroneX>("DroneX", true))
            .Set("Prefab_DroneB", WeaponDrone<WeaponScript_DroneB>("DroneB", false)).Set("Prefab_DroneY", WeaponDrone<WeaponScript_DroneY>("DroneY", false))
            .Set("Prefab_GuidedBulletA", Bullet<WeaponScript_DroneA_GuidedBullet>("GuidedBulletA", explosion))
            .Set("Prefab_GuidedBulletX", Bullet<WeaponScript_DroneX_GuidedBullet>("GuidedBulletX", explosion))
            .Set("Prefab_BombB", Bomb<WeaponScript_DroneB_Bomb>("BombB", explosion))
            .Set("Prefab_BombY", Bomb<WeaponScript_DroneY_Bomb>("BombY", explosion));

        GameObject sphere = Obj("EnergySphere");
        sphere.Mesh();
        GameObject blast = Obj("EnergyExplosion");
        Obj("Blast", blast.transform).Particles(1f, ParticleSystemStopAction.Callback).gameObject.Add<WeaponScript_EnergyCollector>();
        fields.Set("Prefab_EnergySphere", sphere).Set("Prefab_EnergyExplosion", blast);
        foreach (string name in new[] { "GravityCannon", "MiniBlackHole" })
        {
            GameObject projectile = Obj(name);
            projectile.Mesh();
            projectile.Add<WeaponScript_GravityCannon>();
            fields.Set("Prefab_" + name, projectile);
        }
    }

    static GameObject Swing<T>(string name, float radius) where T : MonoBehaviour
    {
        GameObject root = Obj(name);
        GameObject swing = Obj("Swing", root.transform);
        swing.Particles(0.3f, ParticleSystemStopAction.Callback);
        swing.Add<T>().Set("collideRadius", radius);
        return root;
    }

    static GameObject Laser(string name)
    {
        GameObject root = Obj(name);
        GameObject beam = Obj("Particle", Obj("Beam", root.transform).transform);
        beam.Particles(1f, ParticleSystemStopAction.None, 0.5f, 30f);
        beam.Add<WeaponScript_Laser>();
        return root;
    }

    static GameObject Lazer<T>(string name) where T : MonoBehaviour
    {
        GameObject root = Obj(name);
        GameObject projectile = Obj("Projectile", root.transform);
        projectile.Particles(1f, ParticleSystemStopAction.Callback, 0.5f, 30f);
        projectile.Add<T>();
        return root;
    }

    static GameObject Field<T>(string name) where T : MonoBehaviour
    {
        GameObject root = Obj(name);
        root.Add<T>();
        Obj("Field", root.transform).Particles(2f, ParticleSystemStopAction.Destroy);
        return root;
    }

    /// <summary>
    /// A turret with four fire positions, one to each side, at the hands' height so that its lazers
    /// meet enemies.
    /// </summary>
    static GameObject WeaponTurret<T>(string name) where T : MonoBehaviour
    {
        GameObject root = Obj(name);
        root.Mesh();
        var fire = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            fire[i] = Obj("FirePosition" + i, root.transform).transform;
            fire[i].localRotation = Quaternion.Euler(0, 90 * i, 0);
            fire[i].localPosition = fire[i].localRotation * Vector3.forward;
        }
        root.Add<T>().Set("firePositionTransforms", fire).Set("heightOffset", 1f);
        return root;
    }

    /// <summary>
    /// A chain of growing rings, each with its own particle shape radius; each after the first
    /// waits inactive for the ring before it.
    /// </summary>
    static GameObject Rings(string name, int count)
    {
        GameObject root = Obj(name);
        for (int i = 0; i < count; i++)
        {
            GameObject ring = Obj("Ring" + i, root.transform);
            ring.Particles(1f, ParticleSystemStopAction.Callback, 1f + 0.5f * i);
            ring.Add<WeaponScript_Earthquaker>();
            ring.SetActive(i == 0);
        }
        return root;
    }

    static GameObject WeaponDrone<T>(string name, bool fires) where T : MonoBehaviour
    {
        GameObject drone = Obj(name);
        drone.Mesh();
        T script = drone.Add<T>();
        if (fires) script.Set("firePositionTransform", Obj("FirePosition", drone.transform, 0, 0, 0.5f).transform);
        return drone;
    }

    static GameObject Bullet<T>(string name, GameObject explosion) where T : MonoBehaviour
    {
        GameObject bullet = Obj(name).Tagged("Untagged", WeaponLayer);
        bullet.Mesh();
        bullet.Body(kinematic: true);
        bullet.Capsule(0.2f, 0.4f, true);
        Obj("FX_Flame", bullet.transform);
        bullet.Add<T>().Set("VFX_Explosion", explosion);
        return bullet;
    }

    static GameObject Bomb<T>(string name, GameObject explosion) where T : MonoBehaviour
    {
        GameObject bomb = Obj(name).Tagged("Untagged", WeaponLayer);
        bomb.Mesh();
        bomb.Body(damping: 0f);
        bomb.Capsule(0.25f, 0.5f, true);
        bomb.Add<T>().Set("VFX_Explosion", explosion);
        return bomb;
    }
}
