/// <summary>
/// The spectrometer's projectile: the laser beam's projectile in red.
/// </summary>
public class WeaponScript_Red_Lazer : WeaponScript_Green_Lazer
{
}
