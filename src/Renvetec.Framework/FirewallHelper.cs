/*
 * Manages Windows Firewall allow rules for programs and ports through the COM API in NetFwTypeLib.
 * FirewallHelper.Create picks the implementation by OS major version, and the Vista implementation
 * holds one INetFwPolicy2 object created from its ProgID in the constructor. Every query and grant
 * first checks that this object exists. The grant methods call the matching HasAuthorization first
 * and add a new enabled allow rule only when none matches. Matching scans the whole rule
 * collection, comparing ports as strings and application paths case-insensitively.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace Renvetec.Framework
{
    public class FirewallHelper
    {
        public static IFirewallHelper Create()
        {
            // OS major version 6 and above gets the INetFwPolicy2-based implementation; older
            // versions get FirewallHelperXP.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                return new FirewallHelperVista();
            }
            else
            {
                return new FirewallHelperXP();
            }
        }
    }

    class FirewallHelperVista : IFirewallHelper
    {
        /// <summary>
        /// Null when the COM policy object could not be created. Every member keys off this field
        /// through IsFirewallInstalled.
        /// </summary>
        private INetFwPolicy2 firewallPolicy;

        public FirewallHelperVista()
        {
            // The false argument makes an unknown ProgID return null instead of throwing, which
            // leaves the policy unset.
            Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", false);
            this.firewallPolicy = null;

            if (tNetFwPolicy2 != null)
            {
                try
                {
                    // Each catch below swallows one way activation can fail, so construction does
                    // not throw for these and the helper simply reports no firewall.
                    this.firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);
                }
                catch (ArgumentException)
                {
                }
                catch (NotSupportedException)
                {
                }
                catch (TargetInvocationException)
                {
                }
                catch (MissingMethodException)
                {
                }
                catch (MethodAccessException)
                {
                }
                catch (MemberAccessException)
                {
                }
                catch (InvalidComObjectException)
                {
                }
                catch (COMException)
                {
                }
                catch (TypeLoadException)
                {
                }
            }
        }

        /// <summary>
        /// True exactly when the policy COM object was created; it says nothing about whether the
        /// firewall is turned on.
        /// </summary>
        public bool IsFirewallInstalled
        {
            get
            {
                if (this.firewallPolicy != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsFirewallEnabled
        {
            get
            {
                // Always false, whatever the state of the policy object.
                return false;
            }
        }

        /// <summary>
        /// Mirrors IsFirewallInstalled; no separate policy setting is consulted.
        /// </summary>
        public bool AppAuthorizationsAllowed
        {
            get
            {
                if (IsFirewallInstalled)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Adds an enabled allow rule for one program on all interface types. The path must be
        /// non-blank, rooted, free of invalid characters and point to an existing file; otherwise
        /// an ArgumentException or FileNotFoundException is thrown before the firewall is touched.
        /// </summary>
        public void GrantAuthorization(string applicationFullPath, string appName, int protocol)
        {
            if (applicationFullPath == null)
                throw new ArgumentNullException("applicationFullPath");
            if (appName == null)
                throw new ArgumentNullException("appName");
            if (applicationFullPath.Trim().Length == 0)
                throw new ArgumentException("applicationFullPath must not be blank");
            if (applicationFullPath.Trim().Length == 0)
                throw new ArgumentException("appName must not be blank");
            if (applicationFullPath.IndexOfAny(Path.InvalidPathChars) >= 0)
                throw new ArgumentException("applicationFullPath must not contain invalid path characters");
            if (!Path.IsPathRooted(applicationFullPath))
                throw new ArgumentException("applicationFullPath is not an absolute path");
            if (!File.Exists(applicationFullPath))
                throw new FileNotFoundException("File does not exist", applicationFullPath);

            if (!IsFirewallInstalled)
                throw new FirewallHelperException("Cannot grant authorization: Firewall is not installed.");

            if (!AppAuthorizationsAllowed)
                throw new FirewallHelperException("Application exemptions are not allowed.");

            // Creation is skipped when an enabled allow rule for this path already has this
            // protocol or protocol 0, so repeated calls do not add duplicate rules.
            if (!HasAuthorization(applicationFullPath, protocol))
            {
                // Each rule is created as a fresh COM object by ProgID. The same failures as in
                // the constructor are swallowed here and reported as the exception below.
                Type tNetFwRule = Type.GetTypeFromProgID("HNetCfg.FWRule", false);
                INetFwRule rule = null;

                if (tNetFwRule != null)
                {
                    try
                    {
                        rule = (INetFwRule)Activator.CreateInstance(tNetFwRule);
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (NotSupportedException)
                    {
                    }
                    catch (TargetInvocationException)
                    {
                    }
                    catch (MissingMethodException)
                    {
                    }
                    catch (MethodAccessException)
                    {
                    }
                    catch (MemberAccessException)
                    {
                    }
                    catch (InvalidComObjectException)
                    {
                    }
                    catch (COMException)
                    {
                    }
                    catch (TypeLoadException)
                    {
                    }
                }

                if (rule == null)
                {
                    throw new FirewallHelperException("Could not grant authorization: can't create INetFwRule instance.");
                }

                rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                rule.Enabled = true;
                rule.InterfaceTypes = "All";
                rule.Name = appName;
                rule.ApplicationName = applicationFullPath;

                // The int is stored unchanged as the rule's protocol number, for example 6 for TCP
                // or 17 for UDP under the IANA numbering the firewall API uses.
                rule.Protocol = protocol;

                // Adding the rule to the policy's Rules collection is the step that makes it take
                // effect in the firewall.
                this.firewallPolicy.Rules.Add(rule);
            }
        }

        /// <summary>
        /// Port-based variant: it makes no path checks, and the rule names no program, so it opens
        /// the local port for any application.
        /// </summary>
        public void GrantAuthorization(string appName, int port, int protocol)
        {
            if (appName == null)
                throw new ArgumentNullException("appName");

            if (!IsFirewallInstalled)
                throw new FirewallHelperException("Cannot grant authorization: Firewall is not installed.");

            if (!AppAuthorizationsAllowed)
                throw new FirewallHelperException("Application exemptions are not allowed.");

            // HasAuthorization(port, protocol) compares LocalPorts as a whole string. An existing
            // rule listing "80,443" therefore does not count for port 80, and a new rule is added.
            if (!HasAuthorization(port, protocol))
            {
                Type tNetFwRule = Type.GetTypeFromProgID("HNetCfg.FWRule", false);
                INetFwRule rule = null;

                if (tNetFwRule != null)
                {
                    try
                    {
                        rule = (INetFwRule)Activator.CreateInstance(tNetFwRule);
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (NotSupportedException)
                    {
                    }
                    catch (TargetInvocationException)
                    {
                    }
                    catch (MissingMethodException)
                    {
                    }
                    catch (MethodAccessException)
                    {
                    }
                    catch (MemberAccessException)
                    {
                    }
                    catch (InvalidComObjectException)
                    {
                    }
                    catch (COMException)
                    {
                    }
                    catch (TypeLoadException)
                    {
                    }
                }

                if (rule == null)
                {
                    throw new FirewallHelperException("Could not grant authorization: can't create INetFwRule instance.");
                }

                rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                rule.Enabled = true;
                rule.InterfaceTypes = "All";
                rule.Name = appName;
                // Invariant culture keeps the port text as plain digits, matching the string
                // comparison in HasAuthorization.
                rule.LocalPorts = port.ToString(System.Globalization.CultureInfo.InvariantCulture);

                rule.Protocol = protocol;

                this.firewallPolicy.Rules.Add(rule);
            }
        }

        /// <summary>
        /// Removes every rule whose program path equals the given one, ignoring case. The same path
        /// validation as granting applies, so a path whose file no longer exists throws instead of
        /// removing anything.
        /// </summary>
        public void RemoveAuthorization(string applicationFullPath)
        {
            if (applicationFullPath == null)
                throw new ArgumentNullException("applicationFullPath");
            if (applicationFullPath.Trim().Length == 0)
                throw new ArgumentException("applicationFullPath must not be blank");
            if (applicationFullPath.IndexOfAny(Path.InvalidPathChars) >= 0)
                throw new ArgumentException("applicationFullPath must not contain invalid path characters");
            if (!Path.IsPathRooted(applicationFullPath))
                throw new ArgumentException("applicationFullPath is not an absolute path");
            if (!File.Exists(applicationFullPath))
                throw new FileNotFoundException("File does not exist", applicationFullPath);

            if (!IsFirewallInstalled)
                throw new FirewallHelperException("Cannot remove authorization: Firewall is not installed.");

            // loop through the rule collection
            System.Collections.Generic.List<INetFwRule> rulesToRemove = new System.Collections.Generic.List<INetFwRule>();
            // Matches are collected first and removed in a second loop, because removing from the
            // collection while enumerating it could disrupt the enumeration.
            foreach (INetFwRule rule in this.firewallPolicy.Rules)
            {
                if (rule.ApplicationName != null &&
                    rule.ApplicationName.ToLowerInvariant() == applicationFullPath.ToLowerInvariant())
                {
                    rulesToRemove.Add(rule);
                }
            }
            foreach (INetFwRule rule in rulesToRemove)
            {
                // Rules.Remove works by name, so the rule's Name, not the object itself,
                // identifies what is deleted.
                this.firewallPolicy.Rules.Remove(rule.Name);
            }
        }

        /// <summary>
        /// Returns true on the first enabled allow rule whose LocalPorts text equals the port's
        /// invariant digits and whose protocol matches or is 0. The rule's program is not checked.
        /// </summary>
        public bool HasAuthorization(int port, int protocol)
        {
            if (!IsFirewallInstalled)
                throw new FirewallHelperException("Cannot remove authorization: Firewall is not installed.");

            foreach (INetFwRule rule in this.firewallPolicy.Rules)
            {
                if (rule.Enabled &&
                    rule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW &&
                    rule.LocalPorts == port.ToString(System.Globalization.CultureInfo.InvariantCulture) &&
                    (rule.Protocol == protocol || rule.Protocol == 0))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validates the path as GrantAuthorization does, then looks for it among
        /// GetAuthorizedAppPaths(protocol), comparing lower-cased copies so that C:\App.exe and
        /// c:\app.exe match.
        /// </summary>
        public bool HasAuthorization(string applicationFullPath, int protocol)
        {
            if (applicationFullPath == null)
                throw new ArgumentNullException("applicationFullPath");
            if (applicationFullPath.Trim().Length == 0)
                throw new ArgumentException("applicationFullPath must not be blank");
            if (applicationFullPath.IndexOfAny(Path.InvalidPathChars) >= 0)
                throw new ArgumentException("applicationFullPath must not contain invalid path characters");
            if (!Path.IsPathRooted(applicationFullPath))
                throw new ArgumentException("applicationFullPath is not an absolute path");
            if (!File.Exists(applicationFullPath))
                throw new FileNotFoundException("File does not exist.", applicationFullPath);

            if (!IsFirewallInstalled)
                throw new FirewallHelperException("Cannot remove authorization: Firewall is not installed.");

            foreach (string appPath in GetAuthorizedAppPaths(protocol))
            {
                if (appPath.ToLowerInvariant() == applicationFullPath.ToLowerInvariant())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the program paths of enabled allow rules that have a non-empty application name
        /// and a protocol equal to the given one or 0. The ArrayList holds strings and may repeat a
        /// path that several rules share.
        /// </summary>
        public ICollection GetAuthorizedAppPaths(int protocol)
        {
            if (!IsFirewallInstalled)
                throw new FirewallHelperException("Cannot remove authorization: Firewall is not installed.");

            ArrayList appPathList = new ArrayList();

            foreach (INetFwRule rule in this.firewallPolicy.Rules)
            {
                if (rule.Enabled &&
                   rule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW &&
                   string.IsNullOrEmpty(rule.ApplicationName) == false)
                {
                    if (rule.Protocol == protocol || rule.Protocol == 0)
                    {
                        appPathList.Add(rule.ApplicationName);
                    }
                }
            }

            return appPathList;
        }
    }
}
