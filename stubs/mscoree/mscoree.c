/* Stand-in for mscoree.dll, the .NET Framework's runtime shim, which Linux does not have. It holds
   only StrongNameSignatureVerificationEx, which 010's Client calls to check an update's strong-name
   signature. The check is the one ECMA-335 (II.6.2.1.3) describes: the hash of the PE image, less
   its checksum, its security directory entry and the signature blob, must match the RSA PKCS#1
   v1.5 signature (stored byte-reversed) under the public key of the image's Assembly row.
   OpenSSL's libcrypto does the hash and RSA work. */
#define OPENSSL_SUPPRESS_DEPRECATED
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/bn.h>
#include <openssl/evp.h>
#include <openssl/rsa.h>

static __thread const uint8_t *img;
static __thread size_t img_size;

static uint32_t u16(size_t o) { return img[o] | img[o + 1] << 8; }
static uint32_t u32(size_t o) { return u16(o) | u16(o + 2) << 16; }
static int fits(size_t o, size_t n) { return o <= img_size && n <= img_size - o; }

/* Section table, as found by verify(). */
static __thread size_t sections, section_count;

/* File offset of n bytes at rva, or 0 when they are not in one section's raw data. */
static size_t rva_offset(uint32_t rva, uint32_t n)
{
    for (size_t i = 0; i < section_count; i++) {
        size_t s = sections + 40 * i;
        uint32_t va = u32(s + 12), raw = u32(s + 16), pointer = u32(s + 20);
        if (rva >= va && rva - va <= raw && n <= raw - (rva - va) && fits(pointer + (rva - va), n))
            return pointer + (rva - va);
    }
    return 0;
}

/* Size of an index into table t (rows holds every table's row count). */
static int index_size(const uint32_t *rows, int t) { return rows[t] < 0x10000 ? 2 : 4; }

/* Size of a coded index with the given tag bits over the listed tables (-1 ends the list). */
static int coded_size(const uint32_t *rows, int bits, const int *tables)
{
    uint32_t most = 0;
    for (; *tables >= 0; tables++)
        if (rows[*tables] > most) most = rows[*tables];
    return most < (1u << (16 - bits)) ? 2 : 4;
}

/* Finds the blob of the Assembly row's PublicKey in the metadata at offset md. */
static const uint8_t *public_key(size_t md, uint32_t md_size, uint32_t *key_size)
{
    static const int resolution[] = { 0x00, 0x1A, 0x23, 0x01, -1 }, type_ref[] = { 0x02, 0x01, 0x1B, -1 },
        member_parent[] = { 0x02, 0x01, 0x1A, 0x06, 0x1B, -1 }, constant[] = { 0x04, 0x08, 0x17, -1 },
        attributed[] = { 0x06, 0x04, 0x01, 0x02, 0x08, 0x09, 0x0A, 0x00, 0x0E, 0x17, 0x14, 0x11, 0x1A, 0x1B,
                         0x20, 0x23, 0x26, 0x27, 0x28, 0x2A, 0x2C, 0x2B, -1 },
        attribute_type[] = { 0x06, 0x0A, -1 }, marshal[] = { 0x04, 0x08, -1 }, security[] = { 0x02, 0x06, 0x20, -1 },
        semantics[] = { 0x14, 0x17, -1 }, method[] = { 0x06, 0x0A, -1 }, forwarded[] = { 0x04, 0x06, -1 };
    size_t tables = 0, blobs = 0;
    uint32_t blobs_size = 0, rows[64] = { 0 };
    if (!fits(md, 16) || md_size < 16 || u32(md) != 0x424A5342 || !fits(md + 16 + u32(md + 12), 4))
        return NULL;
    size_t header = md + 16 + u32(md + 12);
    uint32_t streams = u16(header + 2);
    header += 4;
    for (uint32_t i = 0; i < streams; i++) {
        size_t name = header + 8, end = name;
        while (fits(end, 1) && img[end]) end++;
        if (!fits(end, 1)) return NULL;
        if (!strcmp((const char *)img + name, "#~") || !strcmp((const char *)img + name, "#-"))
            tables = md + u32(header);
        else if (!strcmp((const char *)img + name, "#Blob")) {
            blobs = md + u32(header);
            blobs_size = u32(header + 4);
        }
        header = name + ((end - name) / 4 + 1) * 4;
    }
    if (!tables || !blobs || !fits(tables, 24) || !fits(blobs, blobs_size))
        return NULL;

    int heaps = img[tables + 6];
    uint64_t valid = u32(tables + 8) | (uint64_t)u32(tables + 12) << 32;
    size_t row = tables + 24;
    for (int t = 0; t < 64; t++)
        if (valid >> t & 1) {
            if (!fits(row, 4)) return NULL;
            rows[t] = u32(row);
            row += 4;
        }
    if (heaps & 0x40) row += 4;
    int s = heaps & 1 ? 4 : 2, g = heaps & 2 ? 4 : 2, b = heaps & 4 ? 4 : 2;
    int tdor = coded_size(rows, 2, type_ref), mdor = coded_size(rows, 1, method);
    /* Row sizes of the tables before Assembly (0x20), in table order (ECMA-335 II.22). */
    int sizes[0x20] = {
        2 + s + 3 * g, coded_size(rows, 2, resolution) + 2 * s,
        4 + 2 * s + tdor + index_size(rows, 0x04) + index_size(rows, 0x06), index_size(rows, 0x04),
        2 + s + b, index_size(rows, 0x06), 8 + s + b + index_size(rows, 0x08), index_size(rows, 0x08),
        4 + s, index_size(rows, 0x02) + tdor, coded_size(rows, 3, member_parent) + s + b,
        2 + coded_size(rows, 2, constant) + b, coded_size(rows, 5, attributed) + coded_size(rows, 3, attribute_type) + b,
        coded_size(rows, 1, marshal) + b, 2 + coded_size(rows, 2, security) + b, 6 + index_size(rows, 0x02),
        4 + index_size(rows, 0x04), b, index_size(rows, 0x02) + index_size(rows, 0x14), index_size(rows, 0x14),
        2 + s + tdor, index_size(rows, 0x02) + index_size(rows, 0x17), index_size(rows, 0x17), 2 + s + b,
        2 + index_size(rows, 0x06) + coded_size(rows, 1, semantics), index_size(rows, 0x02) + 2 * mdor,
        s, b, 2 + coded_size(rows, 1, forwarded) + s + index_size(rows, 0x1A), 4 + index_size(rows, 0x04), 8, 4
    };
    for (int t = 0; t < 0x20; t++)
        row += (size_t)rows[t] * sizes[t];
    if (rows[0x20] != 1 || !fits(row, 16 + b))
        return NULL;

    /* Assembly row: HashAlgId, four version numbers, Flags, then PublicKey. */
    uint32_t blob = b == 4 ? u32(row + 16) : u16(row + 16);
    if (blob >= blobs_size) return NULL;
    size_t p = blobs + blob;
    if ((img[p] & 0x80) == 0) {
        *key_size = img[p];
        p += 1;
    } else if ((img[p] & 0xC0) == 0x80 && fits(p, 2)) {
        *key_size = (img[p] & 0x3F) << 8 | img[p + 1];
        p += 2;
    } else if (fits(p, 4)) {
        *key_size = (img[p] & 0x1F) << 24 | img[p + 1] << 16 | img[p + 2] << 8 | img[p + 3];
        p += 4;
    } else
        return NULL;
    return fits(p, *key_size) ? img + p : NULL;
}

static void hash_range(EVP_MD_CTX *ctx, size_t from, size_t to, size_t skip, size_t skip_size)
{
    /* Hashes [from, to) less the part that overlaps [skip, skip + skip_size). */
    size_t skip_end = skip + skip_size;
    if (skip >= to || skip_end <= from) {
        EVP_DigestUpdate(ctx, img + from, to - from);
        return;
    }
    if (skip > from) EVP_DigestUpdate(ctx, img + from, skip - from);
    if (skip_end < to) EVP_DigestUpdate(ctx, img + skip_end, to - skip_end);
}

static int verify(void)
{
    if (!fits(0, 0x40) || u16(0) != 0x5A4D) return 0;
    size_t pe = u32(0x3C), optional = pe + 24;
    if (!fits(pe, 24) || u32(pe) != 0x4550) return 0;
    section_count = u16(pe + 6);
    sections = optional + u16(pe + 20);
    uint32_t magic = fits(optional, 2) ? u16(optional) : 0;
    size_t directories = optional + (magic == 0x20B ? 112 : 96);
    if ((magic != 0x10B && magic != 0x20B) || directories + 15 * 8 > sections || !fits(sections, 40 * section_count))
        return 0;
    size_t checksum = optional + 64, security = directories + 4 * 8, cli_directory = directories + 14 * 8;

    size_t cli = rva_offset(u32(cli_directory), 72);
    if (!cli || !(u32(cli + 16) & 8)) /* COMIMAGE_FLAGS_STRONGNAMESIGNED */
        return 0;
    uint32_t md_size = u32(cli + 12), sig_size = u32(cli + 36), key_size = 0;
    size_t md = rva_offset(u32(cli + 8), md_size), sig = rva_offset(u32(cli + 32), sig_size);
    const uint8_t *key = md ? public_key(md, md_size, &key_size) : NULL;

    /* PublicKeyBlob: SigAlgId, HashAlgId, size, then a CryptoAPI PUBLICKEYBLOB with an RSA1 key. */
    if (!sig || !key || key_size < 32 || key[12] != 0x06 || key[13] != 0x02 || memcmp(key + 20, "RSA1", 4))
        return 0;
    const uint8_t *end = key + key_size;
    uint32_t modulus_size = (key[24] | key[25] << 8 | key[26] << 16 | (uint32_t)key[27] << 24) / 8;
    uint32_t exponent = key[28] | key[29] << 8 | key[30] << 16 | (uint32_t)key[31] << 24;
    if (modulus_size == 0 || modulus_size > (size_t)(end - key - 32) || sig_size < modulus_size)
        return 0;
    const EVP_MD *md_type;
    switch (key[4] | key[5] << 8) {
    case 0x8004: md_type = EVP_sha1(); break;
    case 0x800C: md_type = EVP_sha256(); break;
    case 0x800D: md_type = EVP_sha384(); break;
    case 0x800E: md_type = EVP_sha512(); break;
    default: return 0;
    }

    /* The headers, with the checksum and the security directory entry as zeros, then each
       section's raw data without the signature blob. */
    uint8_t *headers = malloc(sections + 40 * section_count);
    memcpy(headers, img, sections + 40 * section_count);
    memset(headers + checksum, 0, 4);
    memset(headers + security, 0, 8);
    uint8_t digest[EVP_MAX_MD_SIZE];
    unsigned int digest_size = 0;
    EVP_MD_CTX *ctx = EVP_MD_CTX_new();
    EVP_DigestInit_ex(ctx, md_type, NULL);
    EVP_DigestUpdate(ctx, headers, sections + 40 * section_count);
    free(headers);
    for (size_t i = 0; i < section_count; i++) {
        size_t s = sections + 40 * i, pointer = u32(s + 20), raw = u32(s + 16);
        if (!fits(pointer, raw)) {
            EVP_MD_CTX_free(ctx);
            return 0;
        }
        hash_range(ctx, pointer, pointer + raw, sig, sig_size);
    }
    EVP_DigestFinal_ex(ctx, digest, &digest_size);
    EVP_MD_CTX_free(ctx);

    uint8_t *reversed = malloc(modulus_size);
    for (uint32_t i = 0; i < modulus_size; i++)
        reversed[i] = img[sig + modulus_size - 1 - i];
    RSA *rsa = RSA_new();
    BIGNUM *e = BN_new();
    BN_set_word(e, exponent);
    RSA_set0_key(rsa, BN_lebin2bn(key + 32, modulus_size, NULL), e, NULL);
    int ok = RSA_verify(EVP_MD_type(md_type), digest, digest_size, reversed, modulus_size, rsa) == 1;
    RSA_free(rsa);
    free(reversed);
    return ok;
}

/* Path from UTF-16 (the DllImport is CharSet.Unicode) to UTF-8. */
static char *utf8_path(const uint16_t *w)
{
    size_t n = 0;
    while (w[n]) n++;
    char *path = malloc(4 * n + 1), *p = path;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return path;
}

/* Returns true when the file's strong-name signature is valid; pfWasVerified tells the same,
   since no setting here skips verification (fForceVerification changes nothing). */
unsigned char StrongNameSignatureVerificationEx(const uint16_t *wszFilePath, unsigned char fForceVerification,
                                                unsigned char *pfWasVerified)
{
    int ok = 0;
    char *path = utf8_path(wszFilePath);
    FILE *file = fopen(path, "rb");
    free(path);
    if (file) {
        uint8_t *data = NULL;
        long size = fseek(file, 0, SEEK_END) == 0 ? ftell(file) : -1;
        if (size > 0 && (data = malloc(size)) && fseek(file, 0, SEEK_SET) == 0 && fread(data, 1, size, file) == (size_t)size) {
            img = data;
            img_size = size;
            ok = verify();
        }
        free(data);
        fclose(file);
    }
    *pfWasVerified = ok;
    return ok;
}
