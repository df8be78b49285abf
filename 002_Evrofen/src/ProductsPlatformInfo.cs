/*
 * Asset listing each in-app product with its store type and per-store ids; UnityIAPWrapper reads
 * PlatformNames[0] as the Apple id and [1] as the Google id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public sealed class ProductsPlatformInfo : ScriptableObject
{
    [System.Serializable()]
    public class ProductPlatformInfo
    {
        public string ProductName;
        public string[] PlatformNames;
        public ProductType PurchaseType;
    }

    public List<ProductPlatformInfo> Products;
}
