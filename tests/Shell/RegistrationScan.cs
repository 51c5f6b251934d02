/*
 * Reads method IL from the assembly files with System.Reflection.Metadata and turns calls on
 * Prism's container registry, container provider, region view registry and region manager into Use
 * records, in call order. Find locates a method through the lazily built Types index, and Read
 * yields its uses. Scan gathers one method's registered and resolved types. BuiltBeforeRegistered
 * replays a list of start steps, following resolves, constructor calls and views through
 * registrations and constructors, and lists contracts a step builds before the step that registers
 * them. All types are compared as strings formatted by the shared Names provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;

namespace BriraTix.Tests.Shell
{
    /// <summary>
    /// Reads methods' IL from the assembly files beside the tests, without loading the assemblies (so WPF-bound
    /// modules can be read here too): what a method does with the Prism container and the regions, in order, types
    /// by full name. A lambda's body is another method and runs later; a registration's factory lambda is kept.
    /// </summary>
    internal static class RegistrationScan
    {
        /// <summary>One use: Register (Type; Implementation, Factory or Name), Resolve (Type), New (the constructor
        /// Method of Type called), View (Type put into the region Name) or Navigate (the region Type to the view Name).</summary>
        internal sealed record Use(string Kind, string Type, string Implementation = null, string Name = null, Method Method = null);

        /// <summary>
        /// Names a method body by its PE image, metadata reader and handle; Read needs the PEReader
        /// to fetch the body by its relative virtual address.
        /// </summary>
        internal sealed record Method(PEReader Pe, MetadataReader Reader, MethodDefinitionHandle Handle);

        /// <summary>
        /// Maps each opcode's Value to its OpCode; two-byte opcodes are 0xFExx, negative as a
        /// short, so ceq (FE 01) is the key -511.
        /// </summary>
        private static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        /// <summary>
        /// Stateless, so one instance serves every decode.
        /// </summary>
        private static readonly Names TypeNames = new Names();

        /// <summary>The top-level types of the player's assemblies and Prism's, beside the tests, by full name.</summary>
        private static readonly Lazy<Dictionary<string, (PEReader Pe, MetadataReader Reader, TypeDefinition Type)>> Types = new(() =>
        {
            // A type's full name maps to where it is defined; TryAdd keeps the first definition
            // met when two files define the same name.
            var types = new Dictionary<string, (PEReader, MetadataReader, TypeDefinition)>();
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
                .Where(f => Path.GetFileName(f).StartsWith("BriraTix.") || Path.GetFileName(f).StartsWith("Alchemy.") || Path.GetFileName(f) == "Prism.dll"))
            {
                // The whole file is read into memory, so no stream on the file stays open.
                var pe = new PEReader(File.ReadAllBytes(file).ToImmutableArray());
                var reader = pe.GetMetadataReader();
                // Nested types are skipped, so every key is just namespace plus name.
                foreach (var type in reader.TypeDefinitions.Select(reader.GetTypeDefinition).Where(t => t.GetDeclaringType().IsNil))
                {
                    types.TryAdd(Join(reader.GetString(type.Namespace), reader.GetString(type.Name)), (pe, reader, type));
                }
            }
            return types;
        });

        /// <summary>The types one method registers with the Prism container and those it resolves from it then and there.</summary>
        public static (HashSet<string> Registered, HashSet<string> Resolved) Scan(string typeFullName, string methodName)
        {
            // Only this method's own calls count: lambda bodies and called methods are not read,
            // and the sets drop duplicates.
            var uses = Read(Find(typeFullName, methodName));
            return (uses.Where(u => u.Kind == "Register").Select(u => u.Type).ToHashSet(), uses.Where(u => u.Kind == "Resolve").Select(u => u.Type).ToHashSet());
        }

        /// <summary>The method of that name the type declares (the first, where it has several).</summary>
        public static Method Find(string typeFullName, string methodName)
        {
            // An unknown type throws from the dictionary; a type without a method of that name
            // throws from First.
            var (pe, reader, type) = Types.Value[typeFullName];
            return new Method(pe, reader, type.GetMethods().First(m => reader.GetString(reader.GetMethodDefinition(m).Name) == methodName));
        }

        /// <summary>A class's constructors with their parameters' types, the container's choice (the most parameters) first.</summary>
        private static IEnumerable<(Method Method, ImmutableArray<string> Parameters)> Constructors(string typeFullName)
        {
            // Interfaces and types outside the scanned files have no constructors here, so Build
            // stops at them.
            if (!Types.Value.TryGetValue(typeFullName, out var found) || (found.Type.Attributes & TypeAttributes.Interface) != 0) return [];
            var reader = found.Reader;
            // OrderByDescending is stable, so constructors with equal parameter counts keep
            // declaration order; parameter types are strings from Names, to match registered
            // names.
            return found.Type.GetMethods().Where(m => reader.GetString(reader.GetMethodDefinition(m).Name) == ".ctor")
                .Select(m => (new Method(found.Pe, reader, m), reader.GetMethodDefinition(m).DecodeSignature(TypeNames, null).ParameterTypes))
                .OrderByDescending(c => c.Item2.Length);
        }

        /// <summary>
        /// Follows the start step by step, each step's methods in order: what a step resolves, makes, navigates to or
        /// puts into a region that exists (a region exists once a view whose XAML declares it is built), and so on through
        /// what builds it: the implementation or factory registered so far, the constructor the container calls (its
        /// parameters resolved) or the one called. Gives each contract (an interface by the code's naming) a step builds
        /// that a later step or none registers.
        /// </summary>
        public static List<string> BuiltBeforeRegistered(IList<(string Name, string[] Built, Method[] Methods)> steps, ILookup<string, string> regionsOfViews)
        {
            // Per step, the uses of all its methods concatenated in order.
            var uses = steps.Select(s => s.Methods.SelectMany(Read).ToList()).ToList();
            // The container's own interfaces count as registered from the first step.
            var registeredAt = new[] { "IContainerProvider", "IContainerExtension", "IContainerRegistry" }.ToDictionary(t => "Prism.Ioc." + t, t => 0);
            // Walking backwards leaves each type at the earliest step registering it: registered
            // at steps 3 and 1, it ends at 1.
            for (var i = steps.Count - 1; i >= 0; i--) foreach (var use in uses[i].Where(u => u.Kind == "Register" && u.Type != "System.Object")) registeredAt[use.Type] = i;
            // The latest unnamed registration per contract, from the step methods themselves only.
            var registrations = new Dictionary<string, Use>();
            // Registration name to implementation, which navigation looks views up by.
            var named = new Dictionary<string, string>();
            // Region names that exist so far; a region appears once a view declaring it is made.
            var regions = new HashSet<string>();
            // Views put into a region not yet existing; they are built when that region appears,
            // and entries are never removed.
            var waiting = new List<Use>();
            var faults = new List<string>();
            for (var step = 0; step < steps.Count; step++)
            {
                // Types and constructor keys already followed in this step, so cycles end and each
                // is walked once per step.
                var built = new HashSet<string>();
                void Build(string type, string via)
                {
                    // The later-step check runs before built.Add, so a repeated build reports
                    // again; the caller drops duplicates. Then names like IMessages, not generic
                    // and registered nowhere, are faults (Image does not match ^I[A-Z]). A
                    // registration mapping to another type follows its factory or implementation;
                    // an instance registration has neither and builds nothing. A self-registration
                    // or an unregistered class falls to its widest constructor.
                    if (registeredAt.TryGetValue(type, out var at) && at > step) faults.Add($"{steps[step].Name} builds {via}, which needs {type}, registered by {steps[at].Name}");
                    else if (!built.Add(type)) return;
                    else if (!registeredAt.ContainsKey(type) && !type.Contains('<') && Regex.IsMatch(type.Split('.').Last(), "^I[A-Z]")) faults.Add($"{steps[step].Name} builds {via}, which needs {type}, registered nowhere");
                    else if (registrations.TryGetValue(type, out var registration) && registration.Implementation != type)
                    {
                        // The factory lambda's body is walked as the code run when the contract is
                        // resolved.
                        if (registration.Method != null) Walk(Read(registration.Method), via);
                        else if (registration.Implementation != null) Build(registration.Implementation, via);
                    }
                    else if (Constructors(type).FirstOrDefault() is { Method: not null } constructor)
                    {
                        // Parameters are built before the constructor body is walked, as the
                        // container resolves them before calling it.
                        foreach (var parameter in constructor.Parameters) Build(parameter, via);
                        Made(type, constructor.Method, via);
                    }
                }
                // via stays the outermost type, so a fault names what the step set out to build.
                void Made(string type, Method constructor, string via)
                {
                    Walk(Read(constructor), via);
                    // regions.Add is true only for a new region, so waiting views are built once,
                    // when their region first appears.
                    foreach (var region in regionsOfViews[type].Where(regions.Add))
                    {
                        foreach (var view in waiting.Where(v => v.Name == region).ToList()) Build(view.Type, view.Type);
                    }
                }
                // Registrations are recorded only at the top level (via null); those met inside a
                // constructor or factory being walked are not kept.
                void Walk(IEnumerable<Use> methodUses, string via)
                {
                    foreach (var use in methodUses)
                    {
                        // A constructor call is followed once per step, keyed by its handle's hash
                        // and type; a View goes in now if its region exists, else waits; Navigate
                        // carries the region in Type and the view name in Name.
                        if (use.Kind == "Resolve") Build(use.Type, via ?? use.Type);
                        else if (use.Kind == "New" && built.Add(use.Method.Handle.GetHashCode() + use.Type)) Made(use.Type, use.Method, via ?? use.Type);
                        else if (use.Kind == "View" && regions.Contains(use.Name)) Build(use.Type, use.Type);
                        else if (use.Kind == "View") waiting.Add(use);
                        else if (use.Kind == "Navigate" && regions.Contains(use.Type) && named.TryGetValue(use.Name, out var view)) Build(view, view);
                        else if (use.Kind == "Register" && via == null && use.Name == null) registrations[use.Type] = use;
                        else if (use.Kind == "Register" && via == null && use.Implementation != null) named[use.Name] = use.Implementation;
                    }
                }
                // The step's own types are built first (a module class before its methods run),
                // then its methods' uses in order.
                foreach (var type in steps[step].Built) Build(type, type);
                Walk(uses[step], null);
            }
            return faults;
        }

        public static List<Use> Read(Method method)
        {
            var reader = method.Reader;
            // A zero relative virtual address means no IL body (abstract, extern or interface
            // methods), so nothing is used.
            if (reader.GetMethodDefinition(method.Handle).RelativeVirtualAddress == 0) return [];
            var il = method.Pe.GetMethodBody(reader.GetMethodDefinition(method.Handle).RelativeVirtualAddress).GetILReader();
            var uses = new List<Use>();
            // typeof operands in order, string literals and the last lambda's method: calls below
            // take their arguments from the most recent of these.
            var typeTokens = new List<string>();
            var strings = new List<string>();
            Method function = null;
            while (il.RemainingBytes > 0)
            {
                short value = il.ReadByte();
                // A 0xFE prefix and the next byte form one two-byte opcode.
                if (value == 0xFE) value = (short)(0xFE00 | il.ReadByte());
                var opCode = OpCodesByValue[value];
                // Each operand is read or skipped by its ECMA-335 size so the next opcode starts
                // in the right place.
                switch (opCode.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: il.ReadByte(); break;
                    case OperandType.InlineVar: il.ReadInt16(); break;
                    case OperandType.InlineI8: case OperandType.InlineR: il.ReadInt64(); break;
                    // A switch holds a count, then that many four-byte targets: three targets skip
                    // 4 plus 12 bytes.
                    case OperandType.InlineSwitch: il.Offset += 4 * il.ReadInt32(); break;
                    // Literals are never cleared, so a named registration takes the last string
                    // loaded before its call.
                    case OperandType.InlineString: strings.Add(reader.GetUserString(MetadataTokens.UserStringHandle(il.ReadInt32()))); break;
                    case OperandType.InlineTok:
                        // Only type tokens count; fields and methods decode to null and are
                        // skipped.
                        var tokenType = TypeName(reader, MetadataTokens.EntityHandle(il.ReadInt32()));
                        if (tokenType != null) typeTokens.Add(tokenType);
                        break;
                    case OperandType.InlineMethod:
                        var handle = MetadataTokens.EntityHandle(il.ReadInt32());
                        // A function pointer to a method of this module is the lambda a factory
                        // registration passes next; it is no call.
                        if (opCode == OpCodes.Ldftn && handle.Kind == HandleKind.MethodDefinition)
                        {
                            function = new Method(method.Pe, reader, (MethodDefinitionHandle)handle);
                            break;
                        }
                        var (parent, name, arguments, parameters) = Call(reader, handle);
                        // Resolve<T> names its type in the generic argument; Resolve(Type) uses
                        // the last typeof before it.
                        if (parent == "Prism.Ioc.IContainerProviderExtensions" && name == "Resolve") uses.Add(new Use("Resolve", arguments[0]));
                        else if (parent == "Prism.Ioc.IContainerProvider" && name == "Resolve" && typeTokens.Count > 0) uses.Add(new Use("Resolve", typeTokens[^1]));
                        else if (parent == "Prism.Ioc.IContainerRegistryExtensions" && name.StartsWith("Register"))
                        {
                            // A factory is the lambda last named; an instance or a factory builds nothing of the type.
                            var factory = parameters.Any(p => p.StartsWith("System.Func")) ? function : null;
                            // Register<TFrom, TTo> gives Type TFrom and Implementation TTo;
                            // Register<T> gives T for both, which Build follows to T's
                            // constructor.
                            uses.Add(new Use("Register", arguments[0], name.StartsWith("RegisterInstance") || factory != null ? null : arguments[^1],
                                parameters.Contains("System.String") ? strings.LastOrDefault() : null, factory));
                        }
                        else if (parent == "Prism.Ioc.IContainerRegistry" && name.StartsWith("Register"))
                        {
                            // RegisterInstance(typeof(T), ...): the first type named since the last registration.
                            if (typeTokens.Count > 0) uses.Add(new Use("Register", typeTokens[0], Name: parameters.Contains("System.String") ? strings.LastOrDefault() : null));
                            // Cleared so the next non-generic registration's first typeof is its
                            // own.
                            typeTokens.Clear();
                        }
                        else if (parent == "Prism.Regions.IRegionViewRegistry" && name == "RegisterViewWithRegion" && typeTokens.Count > 0 && strings.Count > 0) uses.Add(new Use("View", typeTokens[^1], Name: strings[^1]));
                        else if (parent == "Prism.Regions.IRegionManager" && name == "RequestNavigate" && strings.Count > 1) uses.Add(new Use("Navigate", strings[^2], Name: strings[^1]));
                        else if (name == ".ctor" && parent != null && Constructors(parent).FirstOrDefault(c => c.Parameters.SequenceEqual(parameters)) is { Method: not null } called)
                        {
                            // Any call to a scanned type's constructor whose parameter types
                            // match, newobj or a base or this call alike.
                            uses.Add(new Use("New", parent, Method: called.Method));
                        }
                        break;
                    // Every remaining operand type is four bytes.
                    default: il.ReadInt32(); break;
                }
            }
            return uses;
        }

        /// <summary>
        /// An empty namespace gives the bare name.
        /// </summary>
        private static string Join(string ns, string name) => ns.Length == 0 ? name : ns + "." + name;

        /// <summary>
        /// Type references, definitions and specifications become names; other tokens become null.
        /// </summary>
        private static string TypeName(MetadataReader reader, EntityHandle handle) => handle.Kind switch
        {
            HandleKind.TypeReference => TypeNames.GetTypeFromReference(reader, (TypeReferenceHandle)handle, 0),
            HandleKind.TypeDefinition => TypeNames.GetTypeFromDefinition(reader, (TypeDefinitionHandle)handle, 0),
            HandleKind.TypeSpecification => TypeNames.GetTypeFromSpecification(reader, null, (TypeSpecificationHandle)handle, 0),
            _ => null
        };

        /// <summary>The called method's type, name, generic arguments and parameter types.</summary>
        private static (string Parent, string Name, ImmutableArray<string> Arguments, ImmutableArray<string> Parameters) Call(MetadataReader reader, EntityHandle handle)
        {
            // Stays empty unless the call is to a generic method instantiation.
            var arguments = ImmutableArray<string>.Empty;
            if (handle.Kind == HandleKind.MethodSpecification)
            {
                var spec = reader.GetMethodSpecification((MethodSpecificationHandle)handle);
                arguments = spec.DecodeSignature(TypeNames, null);
                // Continues with the generic method itself, to read its parent, name and
                // parameters.
                handle = spec.Method;
            }
            if (handle.Kind == HandleKind.MemberReference)
            {
                var member = reader.GetMemberReference((MemberReferenceHandle)handle);
                // A field reference has no parameters.
                var parameters = member.GetKind() == MemberReferenceKind.Method ? member.DecodeMethodSignature(TypeNames, null).ParameterTypes : ImmutableArray<string>.Empty;
                return (TypeName(reader, member.Parent), reader.GetString(member.Name), arguments, parameters);
            }
            if (handle.Kind == HandleKind.MethodDefinition)
            {
                var definition = reader.GetMethodDefinition((MethodDefinitionHandle)handle);
                return (TypeName(reader, definition.GetDeclaringType()), reader.GetString(definition.Name), arguments, definition.DecodeSignature(TypeNames, null).ParameterTypes);
            }
            // Other handle kinds yield a null parent and name; Read compares parent first, so it
            // never reads the null name.
            return (null, null, arguments, ImmutableArray<string>.Empty);
        }

        /// <summary>Type names as in C#, namespace and name, generic arguments in angle brackets.</summary>
        private sealed class Names : ISignatureTypeProvider<string, object>
        {
            /// <summary>
            /// The code's enum name after System.: String gives System.String, the name Read looks
            /// for among parameters.
            /// </summary>
            public string GetPrimitiveType(PrimitiveTypeCode typeCode) => "System." + typeCode;
            /// <summary>
            /// Nested types get no declaring type in their name, as in the Types index.
            /// </summary>
            public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind)
            {
                var type = reader.GetTypeDefinition(handle);
                return Join(reader.GetString(type.Namespace), reader.GetString(type.Name));
            }
            public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
            {
                var type = reader.GetTypeReference(handle);
                return Join(reader.GetString(type.Namespace), reader.GetString(type.Name));
            }
            /// <summary>
            /// Decodes the specification with this provider, so generic instantiations nest.
            /// </summary>
            public string GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) =>
                reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
            public string GetSZArrayType(string elementType) => elementType + "[]";
            /// <summary>
            /// Every multi-dimensional array is written [*], whatever its rank.
            /// </summary>
            public string GetArrayType(string elementType, ArrayShape shape) => elementType + "[*]";
            public string GetByReferenceType(string elementType) => elementType + "&";
            public string GetPointerType(string elementType) => elementType + "*";
            public string GetPinnedType(string elementType) => elementType;
            /// <summary>
            /// Metadata names keep their arity, so a factory parameter reads
            /// System.Func`1&lt;...&gt;, which Read matches by prefix and Build skips by its angle
            /// bracket.
            /// </summary>
            public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments) => genericType + "<" + string.Join(",", typeArguments) + ">";
            /// <summary>
            /// Generic parameters are written as in IL, !0 for a type's and !!0 for a method's.
            /// </summary>
            public string GetGenericTypeParameter(object genericContext, int index) => "!" + index;
            public string GetGenericMethodParameter(object genericContext, int index) => "!!" + index;
            public string GetFunctionPointerType(MethodSignature<string> signature) => "method";
            /// <summary>
            /// Modifiers are dropped, leaving the modified type's name.
            /// </summary>
            public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) => unmodifiedType;
        }
    }
}
