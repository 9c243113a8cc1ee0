/// <summary>
/// Holds compile-time constants used in place of player settings: app identifier, display and
/// company names, version strings kept in step across platforms, the Android version code and the
/// game server address.
/// </summary>
public class DConfig
{
    // 替代Application.identifier, 为IOS构建提供方便
    public const string applicationIdentifier = "com.evdero.hero2";

    // 替代Application.productName
    public const string appName = "永夜英雄";

    // 替代Application.companyName
    public const string companyName = "永夜英雄";

    #region 版本号

    // 版本号是唯一的区分依据, 请准守 主版本.核心逻辑.基础修改与小BUG的诞生, 建议每次都加1, 否则与安卓不能保持一致
    public const string version = "1.5";

    // 游戏版本号
    public const string gameVersion = "1.5";

    // IOS 构建版本号(替代PlayerSetting)
    public const string ios_buildNumber = "1.5";

    // 安卓构建版本号
    public const int bundleVersionCode = 15;

    #endregion
    public const string gameServer = "http://203.0.113.10:10101";
}

public class TapClient
{
    /// <summary>
    /// Passed to AntiAddictionUIKit.Init in DarkHero as the client identifier.
    /// </summary>
    public const string ClientId = "YOUR_TAPTAP_CLIENT_ID";
}
