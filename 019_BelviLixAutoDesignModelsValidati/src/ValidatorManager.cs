/*
 * Builds, on first use, a singleton registry of the non-generic IModelValidator implementations
 * found in this assembly, keyed by full name. On request it picks a validator whose base class's
 * generic argument accepts the model type and constructs it with the validation context. For
 * generic list types it wraps that validator in ModelListValidator so each item is checked. Any
 * failure along the way yields false instead of an exception.
 */
using BelviLix.AutoDesign.Models.Validation.Validators;
using BelviLix.AutoDesign.Models.Validation.Validators.Interfaces;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace BelviLix.AutoDesign.Models.Validation
{
    internal class ValidatorManager
    {
        private static ValidatorManager _instance;
        private Dictionary<string, Type> typeDict;

        private ValidatorManager()
        {
            typeDict = new Dictionary<string, Type>();
        }

        public static ValidatorManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ValidatorManager();
                    // LoadTypes runs only when the instance is first created, and later reads
                    // reuse the filled dictionary.
                    _instance.LoadTypes();
                }
                return _instance;
            }
        }

        public bool TryCreateValidator(Type modelType, ModelValidationContext vc, out IModelValidator validator)
        {
            validator = null;
            try
            {
                var finalType = modelType;
                bool isCollectionType = false;
                // A generic list such as List<IRoute> is validated item by item with the validator
                // for IRoute. Arrays and non-generic lists are not generic types, so they fall
                // through to a direct lookup.
                if (modelType.IsGenericType && typeof(IList).IsAssignableFrom(modelType))
                {
                    finalType = modelType.GetGenericArguments().FirstOrDefault() ?? modelType;
                    isCollectionType = true;
                }
                var validatorType = FindValidatorType(finalType);
                // A validator must have a public constructor taking just a ModelValidationContext.
                // Without one the instance stays null and the method returns false.
                var constructor = validatorType?.GetConstructor(new[] { typeof(ModelValidationContext) });
                var instance = constructor?.Invoke(new object[] { vc });
                if (isCollectionType && instance != null)
                {
                    validator = new ModelListValidator(instance as IModelValidator, finalType);
                }
                else
                {
                    validator = instance as IModelValidator;
                }
            }
            catch (Exception)
            {
            }
            // Exceptions from lookup or construction are swallowed above, so callers only see
            // false.
            return validator != null;
        }

        /// <summary>
        /// A type matches when its direct base class has a generic argument assignable from
        /// modelType. For example, a class deriving ModelMemberValidatorBase&lt;IRoute&gt; matches
        /// any model implementing IRoute. When several types fit, dictionary enumeration order
        /// decides which one wins.
        /// </summary>
        private Type FindValidatorType(Type modelType) =>
            typeDict.Values.FirstOrDefault(t =>
                t?.BaseType?.GetGenericArguments()?.Any(gta => gta?.IsAssignableFrom(modelType) ?? false) == true);

        private void LoadTypes()
        {
            var list = GetValidatorTypes(typeof(ValidatorManager).Assembly);
            if (list == null)
                return;

            list.ToList()?.ForEach(t =>
            {
                if (string.IsNullOrEmpty(t.FullName) == false)
                {
                    typeDict.Add(t.FullName, t);
                }
            });
        }

        private static IEnumerable<Type> GetValidatorTypes(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            IEnumerable<Type> types = null;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // If some types fail to load, the ones that did load are still registered.
                types = e.Types.Where(t => t != null);
            }

            var baseType = typeof(IModelValidator);
            // Open generic types such as ModelMemberValidatorBase<TModel> are left out, and so is
            // the interface itself.
            return types?.Where(t =>
                t != null &&
                !t.IsGenericType &&
                t != baseType &&
                baseType.IsAssignableFrom(t));
        }
    }
}
