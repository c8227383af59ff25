/*
 * Holds application-wide settings and session identity as static members. Service URLs are read
 * from the exe's appSettings, with built-in fallbacks, and URL setters write back through
 * SaveConfig so the new value is persisted and reloaded. The home page and window size can be
 * overridden by small XML files under the startup path's Config folder, and these overrides win
 * over appSettings. Token, tenant, chain and user code come either from in-memory fields or from
 * browser cookies, chosen by LocalOrWeb. LocalOrWeb must therefore be set before those values are
 * read.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using XFrame.Util;
using System.Configuration;
using Xilium.CefGlue.Common;
using Xilium.CefGlue.Demo.BasePage;

namespace Xilium.CefGlue.Demo.Prints
{
    public static class AppUtil
    {
        /// <summary>
        /// Backing fields for the identity properties below; they are only read when LocalOrWeb is
        /// 1, and stay null until the matching setter runs.
        /// </summary>
        private static string rentid;
        private static string chainid;
        private static string code;
        /// <summary>
        /// 数据服务调用地址
        /// </summary>
        public static string LorsaNexSoaUrl
        {
            get
            {
                try
                {

                    // The AppSettings indexer returns null for a missing key rather than throwing,
                    // so the fallback below is reached only when the configuration itself fails to
                    // load.
                    string value = ConfigurationManager.AppSettings["LorsaNex.SOA.URL"];
                    return value;
                }
                catch
                {
                    return "https://dc.cloudvendor.example/Hosting/SOADataGeter.svc";
                }
            }
        }

        /// <summary>
        /// 条码打印服务调用地址
        /// </summary>
        private static string barCodeSoaUrl;
        /// <summary>
        /// Set from the "print_soa.url" setting by BLLBarCode.CheckUserByToken and used by most
        /// BLLBarCode service calls, so it is empty until that method has succeeded.
        /// </summary>
        public static string BarCodeSoaUrl
        {
            get { return AppUtil.barCodeSoaUrl; }
            set { AppUtil.barCodeSoaUrl = value; }
        }
        /// <summary>
        /// 打印服务调用地址
        /// </summary>
        public static string PrintSoaUrl
        {
            get
            {
                try
                {
                    string value = ConfigurationManager.AppSettings["print.url"];
                    return value;
                }
                catch
                {
                    return "http://localhost:10002/Hosting/SOADataGeter.svc";
                }
            }
        }

        #region 云端地址配置

        /// <summary>
        /// 系统首页路径
        /// </summary>
        public static string DomainName
        {
            get
            {
                try
                {
                    // The homePage.xml override takes precedence; its getter rethrows file or XML
                    // errors, which the catch below turns into the default login page.
                    if (!string.IsNullOrEmpty(CustomHomePage))
                    {
                        return CustomHomePage; 
                    }
                    string value = ConfigurationManager.AppSettings["QPYun.URL"];
                    // A missing key makes value null, so Trim throws and the catch returns the
                    // default; a missing key and a blank value therefore give the same result.
                    if (!string.IsNullOrEmpty(value.Trim()))
                    {
                        return value; 
                    }
                    return "https://www.cloudvendor.example/logins/login";
                }
                catch
                {
                    return "https://www.cloudvendor.example/logins/login";
                }
            }
            // The saved value is not what the getter returns while homePage.xml supplies a url,
            // because the override is checked first.
            set
            {
                SaveConfig("QPYun.URL", value);
            }
        }

        /// <summary>
        /// 首选路径
        /// </summary>
        public static string FirstUrl
        {
            get
            {
                try
                {
                    string value = ConfigurationManager.AppSettings["First.Url"];
                    // Same pattern as DomainName without an override file: null, empty or
                    // whitespace-only settings fall back to the built-in address.
                    if (!string.IsNullOrEmpty(value.Trim()))
                    {
                        return value;
                    }
                    return "http://203.0.113.11";
                }
                catch
                {
                    return "http://203.0.113.11";
                }
            }
            set
            {
                SaveConfig("First.Url", value);
            }
        }

        /// <summary>
        /// 次选路径
        /// </summary>
        public static string StandbyUrl
        {
            get
            {
                try
                {
                    string value = ConfigurationManager.AppSettings["Standby.Url"];
                    if (!string.IsNullOrEmpty(value.Trim()))
                    {
                        return value; 
                    }
                    return "http://203.0.113.10";
                }
                catch
                {
                    return "http://203.0.113.10";
                }
            }
            set
            {
                SaveConfig("Standby.Url", value);
            }
        }

        /// <summary>
        /// 第三选路径
        /// </summary>
        public static string ThirdbyUrl
        {
            get
            {
                try
                {
                    string value = ConfigurationManager.AppSettings["ThirdbyUrl.Url"];
                    if (!string.IsNullOrEmpty(value.Trim()))
                    {
                        return value;
                    }
                    return "http://203.0.113.11:8086";
                }
                catch
                {
                    return "http://203.0.113.11:8086";
                }
            }
            set
            {
                SaveConfig("ThirdbyUrl.Url", value);
            }
        }


        /// <summary>
        /// 预留路径
        /// </summary>
        public static string ReservedUrl
        {
            get
            {
                try
                {
                    string value = ConfigurationManager.AppSettings["Reserved.Url"];

                    if (!string.IsNullOrEmpty(value.Trim()))
                    {
                        return value;
                    }
                    return "http://192.168.1.7";
                }
                catch
                {
                    return "http://192.168.1.7";
                }
            }
            set
            {
                SaveConfig("Reserved.Url", value);
            }
        }

        #endregion

        #region 自定义首页配置

        /// <summary>
        /// 自定义首页
        /// </summary>
        public static string CustomHomePage
        {
            get
            {
                try
                {
                    // Reads the root element's "url" attribute; GetAttribute yields an empty
                    // string when the attribute is absent, so such a file behaves as if it did not
                    // exist.
                    string config = FrmHelper.CurrAppStartupPath + "Config/homePage.xml";
                    if (File.Exists(config))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(config.Trim());
                        XmlElement root = doc.DocumentElement;
                        return root.GetAttribute("url").Trim();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions go to the caller; DomainName catches them, so a malformed
                    // homePage.xml only silently falls back there.
                    throw ex;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 界面大小
        /// </summary>
        public static string homeSize
        {
            get
            {
                try
                {
                    // Unlike the URL properties, a missing or empty setting gives "0" directly
                    // without trimming; a whitespace-only value is returned as is.
                    if (!string.IsNullOrEmpty(CustomHomeSize))
                    {
                        return CustomHomeSize;
                    }
                    string value = ConfigurationManager.AppSettings["homeSize"];
                    return string.IsNullOrEmpty(value) ? "0" : value;

                }
                catch
                {
                    return "0";
                }
            }
            set
            {
                SaveConfig("homeSize", value);
            }
        }

        /// <summary>
        /// 自定义大小
        /// </summary>
        public static string CustomHomeSize
        {
            get
            {
                try
                {
                    string config = FrmHelper.CurrAppStartupPath + "Config/homeSize.xml";
                    if (File.Exists(config))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(config.Trim());
                        XmlElement root = doc.DocumentElement;
                        // Reads the root's "Size" attribute; an absent attribute gives an empty
                        // string, which homeSize treats as no override.
                        return root.GetAttribute("Size").Trim();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return string.Empty;
            }
        }

        #endregion

        #region 云平台获取
        /// <summary>
        /// token对象
        /// </summary>
        public static string Token
        {
            get
            {
                // In local mode the token is the one stored by CheckUserByToken; otherwise it is
                // read fresh from the "tt" cookie on every access, with null mapped to an empty
                // string.
                if(LocalOrWeb==1)
                {
                    return LocalToken;
                }
                else
                {
                    return (_c.IfNull(CookieHelper.GetCookieValue("tt")) ?? "");
                }
               
            }
        }

        private static string localToken;
        public static string LocalToken
        {
            get { return AppUtil.localToken; }
            set { AppUtil.localToken = value; }
        }
        /// <summary>
        ///当前租户
        /// </summary>
        public static string CurrentRentId
        {
            get
            {
                if (LocalOrWeb == 1)
                {
                    // Local mode returns the value stored by the setter; each property reads a
                    // different cookie name in web mode ("rentid", "Chainid", "userid").
                    return AppUtil.rentid.ToString();
                }
                else
                {
                    string rent = _c.IfNull(CookieHelper.GetCookieValue("rentid"));
                    return rent.ToString();
                }
            }
            set { AppUtil.rentid = _c.IfNull(value); }
        }

        /// <summary>
        /// 当前链
        /// </summary>
        public static string CurrentChainId
        {
            get
            {
                if (LocalOrWeb == 1)
                {
                    return AppUtil.chainid.ToString();
                }
                else
                {
                    return _c.IfNull(CookieHelper.GetCookieValue("Chainid"));
                }
            }
            set { AppUtil.chainid = _c.IfNull(value); }
        }

        /// <summary>
        ///当前登录人信息
        /// </summary>
        public static string CurrentUserCode
        {
            get
            {
                if (LocalOrWeb == 1)
                {
                    return _c.IfNull(AppUtil.code);
                }
                else
                {
                    return _c.IfNull(CookieHelper.GetCookieValue("userid"));
                }
            }
            set { AppUtil.code = _c.IfNull(value); }
        }
        #endregion
        #region 配置电话url
        /// <summary>
        /// 电话url
        /// </summary>
        private static string telphoneUrl;
        public static string TelphoneUrl
        {
            get
            {
                return AppUtil.telphoneUrl;
            }
            set { AppUtil.telphoneUrl = value; }
        }
        #endregion
        #region 打开本地或者网页端
        /// <summary>
        /// 标识是否本地运行
        /// </summary>
        private static int localOrWeb;
        /// <summary>
        /// Defaults to 0, so identity values come from cookies unless something sets this to 1.
        /// </summary>
        public static int LocalOrWeb
        {
            get { return AppUtil.localOrWeb; }
            set { AppUtil.localOrWeb = value; }
        }
        #endregion

        #region 版本号
        /// <summary>
        /// qy-ERP.config服务版本号
        /// </summary>
        public static string CurrentVersion
        {
            get
            {
                try
                {
                    // As with the other settings, a missing key returns null here rather than the
                    // empty-string fallback.
                    string strVersion = ConfigurationManager.AppSettings["QPYUN.VERSION2"];
                    return strVersion;
                }
                catch
                {
                    return "";
                }
            }
        }
        #endregion
        #region 配置文件相关

        /// <summary>
        /// Changes only keys already present in the exe's .config: Settings[key] is null for an
        /// unknown key, so the assignment throws, the error is logged with key and value, and it is
        /// rethrown to the property setter. The method returns true on success and never returns
        /// false.
        /// </summary>
        public static bool SaveConfig(string key, string value)
        {
            try
            {
                //修改exe.config
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings[key].Value = value;
                config.Save();
                // Mono holds the loaded settings read-only; reloading them makes the saved value current.
                ConfigurationManager.RefreshSection("appSettings");

                return true;
            }
            catch (Exception ex)
            {
                Loger.WriteServerLog(ex.Message + string.Format(",key:{0},value:{1}", key, value), "AppUtil.SaveConfig", ex);
                throw ex;
            }
        }

        #endregion
        #region Des解密字符串

        /// <summary>
        /// Des解密字符串
        /// </summary>
        /// <param name="v">待解密的字符串</param>
        /// <returns>解密后转换的整数</returns>
        public static int DecryptAnToInt(string v)
        {
            // Decrypts with Coder first and then converts the text to an int through _c.ToInt.
            var decrypted = Coder.Decrypt(v);
            return _c.ToInt(decrypted);
        }
        #endregion
        
    }
}
