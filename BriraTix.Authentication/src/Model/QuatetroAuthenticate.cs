/*
 * Hashes passwords with an RC4 keystream and a 6-bit text packing, and checks sign-ins against
 * hashes kept in config. RC4Engine builds its permutation box when EncryptionKey is set. Encrypt
 * XORs InClearText into CryptedText using a copy of that box, and textToBase64 and Base64ToText
 * convert between those bytes and printable text. QuatetroAuthenticate runs the engine in
 * GetRC4Hash and DecodeRC4Hash and compares hashes in its two sign-in methods. Its sign-in flags
 * and role fields are static, so all instances share them.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Text;

namespace BriraTix.Authentication.Model
{
    /// <summary>
    /// Set EncryptionKey before calling Encrypt, because Encrypt reads the box that the key setter
    /// fills.
    /// </summary>
    public class RC4Engine
    {
        private string m_sEncryptionKey = "";
        /// <summary>
        /// The initializer reads the static m_nBoxLen, which is set during type initialization, so
        /// every box has 256 entries.
        /// </summary>
        protected byte[] m_nBox = new byte[m_nBoxLen];
        //Hash vars
        private string m_sInClearText = "";
        private string m_sCryptedText = "";
        //utility vars
        private readonly string strB64s = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_\"";
        /// <summary>
        /// This is the modulus for every box index below; 256 keeps each index and box value within
        /// a byte.
        /// </summary>
        public static long m_nBoxLen = 256;

        public bool Encrypt()
        {
            bool bRes = true;
            try
            {
                // i is the second RC4 index; the first is cpt taken modulo 256.
                long i = 0;
                byte[] bBox = DefaultEncoding.GetBytes(m_sInClearText);
                byte[] cipherBytes = new byte[bBox.Length];
                byte[] nBoxTemp = new byte[m_nBoxLen];
                // Encrypt works on a copy, so the key-scheduled box stays intact and each call
                // starts from the same state. That is why running Encrypt over its own output
                // restores the input.
                m_nBox.CopyTo(nBoxTemp, 0);
                string sTempCryptedValue = "";

                for (long cpt = 0; cpt < bBox.Length; cpt++)
                {
                    long cptIndex = cpt % m_nBoxLen;
                    // Example: at cpt 0, with box entry 0 equal to 7 and i at 0, i becomes 7 and
                    // entries 0 and 7 swap. The input byte is then XORed with the entry at (new
                    // entry 0 + 7) % 256.
                    i = (i + nBoxTemp[cptIndex]) % m_nBoxLen;
                    byte temp = nBoxTemp[cptIndex];
                    nBoxTemp[cptIndex] = nBoxTemp[i];
                    nBoxTemp[i] = temp;
                    byte cryptByte = (byte)(bBox[cpt] ^ nBoxTemp[(nBoxTemp[cptIndex] + nBoxTemp[i]) % m_nBoxLen]);
                    cipherBytes[cpt] = cryptByte;

                    char[] bytes = new char[1];
                    // Convert.ToChar maps each byte 0..255 to the char with the same code, so
                    // CryptedText holds one char per byte.
                    bytes[0] = System.Convert.ToChar(cryptByte);
                    sTempCryptedValue += new string(bytes);
                }

                m_sCryptedText = sTempCryptedValue;
            }
            catch
            {
                // Any exception leaves m_sCryptedText at its previous value and only makes the
                // result false.
                bRes = false;
            }

            return bRes;
        }
        /// <summary>
        /// Packs the low 8 bits of each char into 6-bit symbols from strB64s, low bits first, so
        /// every 3 chars become 4 symbols.
        /// </summary>
        public string textToBase64(string strRC4)
        {
            if (string.IsNullOrEmpty(strRC4)) return string.Empty;

            string sData = "";
            int idx = 0;
            long sav = 0;
            long lMax = strRC4.Length - 1;
            char[] arr = strRC4.ToCharArray();
            char[] Arr = strB64s.ToCharArray();
            for (int i = 0; i <= lMax; i++)
            {
                long cur = arr[i];
                sData += Arr[((cur << idx) | sav) & 63];
                sav = cur >> (6 - idx);
                idx += 2;
                // Example: for three chars the flush runs at i = 2 and emits the third char's top
                // 6 bits, giving 4 symbols. For one char it runs at i = 0 with that char's top 2
                // bits, giving 2 symbols.
                if ((idx == 6) || (i == lMax))
                {
                    sData += Arr[sav];
                    // i = 44 always falls at a full group, so a line break follows every 45 input
                    // chars, which is every 60 symbols.
                    if ((i % 45) == 44) sData += "\n";
                    idx = 0;
                    sav = 0;
                }
            }
            return sData;
        }
        /// <summary>
        /// Reverses textToBase64. Each alphabet char supplies 6 bits, and every symbol except the
        /// first of each group of four completes a byte. Chars not in strB64s, such as the inserted
        /// line breaks, are skipped.
        /// </summary>
        public string Base64ToText(string strRC4)
        {
            if (string.IsNullOrEmpty(strRC4)) return string.Empty;
            int idx = 0;
            long sav = 0;
            char[] arr = strRC4.ToCharArray();
            string iStr = string.Empty;
            //b64prep - text to int array
            for (long i = 0; i < strRC4.Length; i++)
            {
                long cur = strB64s.IndexOf(arr[i]);
                if (cur >= 0)
                {
                    if (idx > 0)
                    {
                        // Decoded bytes are gathered as comma-separated decimals, then split and
                        // parsed back to bytes below.
                        iStr = iStr != string.Empty ? iStr + "," + (((cur << (8 - idx)) & 0xff) | sav).ToString() : (((cur << (8 - idx)) & 0xff) | sav).ToString();
                    }
                    sav = cur >> idx;
                    idx += 2;

                    if (idx == 8) idx = 0;
                }
            }

            // If no byte was produced, as with a single symbol, iStr is empty and Convert.ToByte
            // throws on the one empty item. DecodeRC4Hash catches and logs that exception.
            var arrCount = iStr.Split(',').Length;
            var dataDecoded = new byte[arrCount];
            var cdx = 0;
            foreach (var itm in iStr.Split(','))
            {
                dataDecoded[cdx] = System.Convert.ToByte(itm);
                cdx++;
            }

            // b64prep - int array to char array
            var chars = new char[DefaultEncoding.GetCharCount(dataDecoded, 0, dataDecoded.Length)];
            // The bytes are turned back into text through cp1252 via DefaultEncoding.
            DefaultEncoding.GetChars(dataDecoded, 0,
                dataDecoded.Length, chars, 0);

            return new String(chars);
        }
        /// Takes string in cp1252 with limited chars U+0080..U+00FF => bytes 0x80..0xff as UTF16 => ANSI bytes.
        private static Encoding DefaultEncoding
        {
            get
            {
                // The code-pages provider makes code page 1252 available where the runtime ships
                // only the Unicode encodings. This runs on every access.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); //registers code page to encoding provider
                return Encoding.GetEncoding(1252);
            }// As there is no 8 bit implementation with this charset (it has one with only 178 chars) we can as well limit the code.
        }
        /// <summary>
        /// Setting a new key runs the RC4 key schedule: the box is filled with 0..255, then each
        /// entry is swapped with one chosen by a running sum of box values and key chars. Setting
        /// the same key again skips this work.
        /// </summary>
        public string EncryptionKey
        {
            get
            {
                return m_sEncryptionKey;
            }
            set
            {
                if (m_sEncryptionKey != value)
                {
                    m_sEncryptionKey = value;
                    long i = 0;
                    var sourceEncoding = Encoding.Unicode;
                    var targetEncoding = Encoding.ASCII;
                    // The key is narrowed to ASCII, so any non-ASCII character enters the schedule
                    // as '?'.
                    byte[] bEncryption = Encoding.Convert(sourceEncoding, targetEncoding, sourceEncoding.GetBytes(m_sEncryptionKey));
                    char[] cEncryption = new char[targetEncoding.GetCharCount(bEncryption, 0, bEncryption.Length)];
                    targetEncoding.GetChars(bEncryption, 0, bEncryption.Length, cEncryption, 0);
                    long nKeyLen = m_sEncryptionKey.Length;

                    // On initialise la BOX  C<->D
                    for (long cpt = 0; cpt < m_nBoxLen; cpt++)
                        m_nBox[cpt] = Convert.ToByte(cpt);

                    for (long cpt = 0; cpt < m_nBoxLen; cpt++)
                    {
                        // Example: with a key of length 3, cpt 10 uses key char 10 % 3 = 1.
                        i = (i + m_nBox[cpt] + cEncryption[cpt % nKeyLen]) % m_nBoxLen;
                        byte nTemp = m_nBox[cpt];
                        m_nBox[cpt] = m_nBox[i];
                        m_nBox[i] = nTemp;
                    }
                }
            }
        }
        public string InClearText
        {
            set
            {
                if (m_sInClearText != null && m_sInClearText != value)
                {
                    m_sInClearText = value;
                }
            }
            get
            {
                return m_sInClearText;
            }
        }

        public string CryptedText
        {
            set
            {
                if (m_sCryptedText != null && m_sCryptedText != value)
                {
                    m_sCryptedText = value;
                }
            }
            get
            {
                return m_sCryptedText;
            }
        }
    }
    public class QuatetroAuthenticate : IAuthenticate
    {
        /// <summary>
        /// Static, and replaced by a new empty QuatetroRoles in every constructor, so roles() and
        /// authenticate() return the list made by the latest instance. The sign-in methods change
        /// the container-resolved _sisRoles instead.
        /// </summary>
        private static QuatetroRoles _roles;
        /// <summary>
        /// Static, so a successful performAuthentication stays visible to later instances and lets
        /// authenticate skip the prompt.
        /// </summary>
        private static bool _isAuthenticated;
        private static bool _isDiwnloadAuthenticated;
        private static IQuatetroRoles _sisRoles;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// Services come from the global ContainerLocator, so the class can be built with new, as
        /// AuthenticationSavePassword does.
        /// </summary>
        public QuatetroAuthenticate()
        {
            _containerProvider = ContainerLocator.Container;
            _roles = new QuatetroRoles();
            _msgCofig = _containerProvider.Resolve<IMessages>();
            _sisRoles = _containerProvider.Resolve<IQuatetroRoles>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        public string GetRC4Hash(string input)
        {
            string strEncoded = string.Empty;
            try
            {
                // The key is fixed, so the same input always encodes to the same string. That is
                // what lets the sign-in methods compare against stored values.
                RC4Engine RC4 = new RC4Engine { EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER", InClearText = input };
                RC4.Encrypt();
                // Encrypt's bool result is not checked. If it failed, this fresh engine's
                // CryptedText is still empty, so the result is empty.
                strEncoded = RC4.textToBase64(RC4.CryptedText);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            return strEncoded;
        }

        /// <summary>
        /// RC4 is symmetric, so decoding unpacks the text and runs Encrypt again with the same key.
        /// </summary>
        public string DecodeRC4Hash(string encodedString)
        {
            string strDecoded = string.Empty;
            try
            {
                RC4Engine RC4 = new RC4Engine { EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER" };
                RC4.InClearText = RC4.Base64ToText(encodedString);
                RC4.Encrypt();
                strDecoded = RC4.CryptedText;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            return strDecoded;
        }

        /// <summary>
        /// Admin sign-in succeeds only when the user name equals the Administrator message and the
        /// password is one of three fixed values or hashes to the //admin_password config value.
        /// Success adds the Administrator role once; failure clears all roles and leaves only
        /// Guest.
        /// </summary>
        public bool performAuthentication(string password, string username)
        {
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var nwPwd = sisConfig.getConfigValue("//admin_password");
            var strPwd = GetRC4Hash(password);
            if ((password == "MASTER_PASSWORD_1" || password == "MASTER_PASSWORD_2" || password == "MASTER_PASSWORD_3" || strPwd == nwPwd) && username == _msgCofig.getMessage("Administrator"))
            {
                _isAuthenticated = true;
                if (!_sisRoles.hasRole(RoleTypes.Administrator)) _sisRoles.Add(RoleTypes.Administrator);
            }
            else
            {
                _sisRoles.Clear();
                _isAuthenticated = false;
                _sisRoles.Add(RoleTypes.Guest);
            }

            return _isAuthenticated;
        }

        /// <summary>
        /// Same check for the restricted user, against //password with two fixed values. On failure
        /// existing roles are not cleared; Guest is only added if missing, so an earlier
        /// Administrator role remains.
        /// </summary>
        public bool downloadAuthentication(string password, string username)
        {
            var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var nwPwd = sisConfig.getConfigValue("//password");
            var strPwd = GetRC4Hash(password);
            if ((password == "MASTER_PASSWORD_1" || password == "MASTER_PASSWORD_2" || strPwd == nwPwd) && username == _msgCofig.getMessage("Restricted"))
            {
                _isDiwnloadAuthenticated = true;
                if (!_sisRoles.hasRole(RoleTypes.Restricted)) _sisRoles.Add(RoleTypes.Restricted);
            }
            else
            {
                _isDiwnloadAuthenticated = false;
                if (!_sisRoles.hasRole(RoleTypes.Guest)) _sisRoles.Add(RoleTypes.Guest);
            }

            return _isDiwnloadAuthenticated;
        }

        /// <summary>
        /// Once a sign-in has succeeded, the roles are returned without a prompt unless
        /// forceAuthentication is true. Otherwise the resolved sign-in view command runs before
        /// _roles is returned.
        /// </summary>
        public IQuatetroRoles authenticate(bool forceAuthentication = false)
        {
            if (_isAuthenticated && !forceAuthentication) return _roles;

            var viewAuthenticationCommand = _containerProvider.Resolve<IViewAuthenticationCommand>();
            viewAuthenticationCommand.Execute(null);
            return _roles;
        }

        public IQuatetroRoles roles()
        {
            return _roles;
        }
    }
}
