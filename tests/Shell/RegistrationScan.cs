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

namespace BriraTix.Tests.Shell
{
    /// <summary>
    /// Reads one method's IL from its assembly file, without loading the assembly (so WPF-bound modules can be
    /// read here too): the types it registers with the Prism container and the types it resolves from it then and
    /// there (a resolve inside a factory lambda is another method and runs later), by full name.
    /// </summary>
    internal static class RegistrationScan
    {
        private static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        public static (HashSet<string> Registered, HashSet<string> Resolved) Scan(string assemblyFile, string typeFullName, string methodName)
        {
            var registered = new HashSet<string>();
            var resolved = new HashSet<string>();
            using var pe = new PEReader(File.OpenRead(assemblyFile));
            var reader = pe.GetMetadataReader();
            var names = new Names();
            var type = reader.TypeDefinitions.Select(reader.GetTypeDefinition)
                .Single(t => Join(reader.GetString(t.Namespace), reader.GetString(t.Name)) == typeFullName);
            var method = type.GetMethods().Select(reader.GetMethodDefinition).Single(m => reader.GetString(m.Name) == methodName);
            var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILReader();
            var typeTokens = new List<string>();
            while (il.RemainingBytes > 0)
            {
                short value = il.ReadByte();
                if (value == 0xFE) value = (short)(0xFE00 | il.ReadByte());
                var opCode = OpCodesByValue[value];
                switch (opCode.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: il.ReadByte(); break;
                    case OperandType.InlineVar: il.ReadInt16(); break;
                    case OperandType.InlineI8: case OperandType.InlineR: il.ReadInt64(); break;
                    case OperandType.InlineSwitch: il.Offset += 4 * il.ReadInt32(); break;
                    case OperandType.InlineTok:
                        var tokenType = TypeName(reader, MetadataTokens.EntityHandle(il.ReadInt32()), names);
                        if (tokenType != null) typeTokens.Add(tokenType);
                        break;
                    case OperandType.InlineMethod:
                        var (parent, name, arguments) = Method(reader, MetadataTokens.EntityHandle(il.ReadInt32()), names);
                        if (parent == "Prism.Ioc.IContainerProviderExtensions" && name == "Resolve") resolved.Add(arguments[0]);
                        else if (parent == "Prism.Ioc.IContainerRegistryExtensions" && name.StartsWith("Register")) registered.Add(arguments[0]);
                        else if (parent == "Prism.Ioc.IContainerRegistry" && name.StartsWith("Register"))
                        {
                            // RegisterInstance(typeof(T), ...): the first type named since the last registration.
                            if (typeTokens.Count > 0) registered.Add(typeTokens[0]);
                            typeTokens.Clear();
                        }
                        break;
                    default: il.ReadInt32(); break;
                }
            }
            return (registered, resolved);
        }

        private static string Join(string ns, string name) => ns.Length == 0 ? name : ns + "." + name;

        private static string TypeName(MetadataReader reader, EntityHandle handle, Names names) => handle.Kind switch
        {
            HandleKind.TypeReference => names.GetTypeFromReference(reader, (TypeReferenceHandle)handle, 0),
            HandleKind.TypeDefinition => names.GetTypeFromDefinition(reader, (TypeDefinitionHandle)handle, 0),
            HandleKind.TypeSpecification => names.GetTypeFromSpecification(reader, null, (TypeSpecificationHandle)handle, 0),
            _ => null
        };

        private static (string Parent, string Name, ImmutableArray<string> Arguments) Method(MetadataReader reader, EntityHandle handle, Names names)
        {
            var arguments = ImmutableArray<string>.Empty;
            if (handle.Kind == HandleKind.MethodSpecification)
            {
                var spec = reader.GetMethodSpecification((MethodSpecificationHandle)handle);
                arguments = spec.DecodeSignature(names, null);
                handle = spec.Method;
            }
            if (handle.Kind == HandleKind.MemberReference)
            {
                var member = reader.GetMemberReference((MemberReferenceHandle)handle);
                return (TypeName(reader, member.Parent, names), reader.GetString(member.Name), arguments);
            }
            if (handle.Kind == HandleKind.MethodDefinition)
            {
                var definition = reader.GetMethodDefinition((MethodDefinitionHandle)handle);
                return (TypeName(reader, definition.GetDeclaringType(), names), reader.GetString(definition.Name), arguments);
            }
            return (null, null, arguments);
        }

        /// <summary>Type names as in C#, namespace and name, generic arguments in angle brackets.</summary>
        private sealed class Names : ISignatureTypeProvider<string, object>
        {
            public string GetPrimitiveType(PrimitiveTypeCode typeCode) => "System." + typeCode;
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
            public string GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) =>
                reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
            public string GetSZArrayType(string elementType) => elementType + "[]";
            public string GetArrayType(string elementType, ArrayShape shape) => elementType + "[*]";
            public string GetByReferenceType(string elementType) => elementType + "&";
            public string GetPointerType(string elementType) => elementType + "*";
            public string GetPinnedType(string elementType) => elementType;
            public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments) => genericType + "<" + string.Join(",", typeArguments) + ">";
            public string GetGenericTypeParameter(object genericContext, int index) => "!" + index;
            public string GetGenericMethodParameter(object genericContext, int index) => "!!" + index;
            public string GetFunctionPointerType(MethodSignature<string> signature) => "method";
            public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) => unmodifiedType;
        }
    }
}
