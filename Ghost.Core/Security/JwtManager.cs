using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Ghost.Core.Security
{
    /// <summary>
    /// Issues the JSON Web Token of a signed-in user, signed with HMAC-SHA256.
    /// </summary>
    public static class JwtManager
    {
        /// <summary>
        /// The signing key: the SHA-256 hash of the appSetting CryptographyKey.
        /// </summary>
        public static byte[] SigningKey
        {
            get
            {
                using (var sha = SHA256.Create())
                {
                    return sha.ComputeHash(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["CryptographyKey"]));
                }
            }
        }

        /// <summary>
        /// The token carries the user id, user name, e-mail, tenant and roles, and expires after
        /// the given number of minutes.
        /// </summary>
        public static string GenerateToken(CustomIdentity identity, int minutes)
        {
            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.NameIdentifier, identity.UserId.ToString()),
                new Claim(ClaimTypes.Name, identity.Name ?? ""),
                new Claim(ClaimTypes.Email, identity.EmailAddress ?? ""),
                new Claim("tenant", identity.TenantName ?? "")
            };
            foreach (var role in identity.Roles ?? new string[0])
            {
                claims.Add(new Claim(ClaimTypes.Role, role));
            }

            var descriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.UtcNow.AddMinutes(minutes),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(SigningKey), SecurityAlgorithms.HmacSha256Signature)
            };

            var handler = new JwtSecurityTokenHandler();
            return handler.WriteToken(handler.CreateToken(descriptor));
        }
    }
}
