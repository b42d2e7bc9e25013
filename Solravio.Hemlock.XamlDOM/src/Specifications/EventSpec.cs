/*
 * Turns an event specification into a private method whose signature matches a delegate type. The
 * delegate's Invoke method supplies the parameter types and return type, and Content, if set,
 * becomes the method body as raw source.
 */
using System;
using System.CodeDom;
using System.Reflection;

namespace Solravio.Hemlock.XamlDOM.Specifications
{
	[Handles("event")]
	public class EventSpec : Spec
	{
		private string name;
		private string delegateType;
		
		public EventSpec()
		{
			name = null;
			delegateType = null;
		}
		
		public override string SpecName { get { return "Event Specification"; } }
		
		public override System.CodeDom.CodeTypeMember GenerateCode( ref CodeCompileUnit ccu )
		{
			CodeMemberMethod cm = new CodeMemberMethod();
			CodeParameterDeclarationExpressionCollection col = cm.Parameters;
			// A name that is not assembly-qualified is looked up in mscorlib, this assembly and then
			// the assemblies already loaded, such as System.Windows.Forms.
			Type type = GetType( delegateType );
			
			cm.Name = name;
			cm.Attributes = MemberAttributes.Private;
			
			MethodInfo mi              = type.GetMethod( "Invoke" );
			ParameterInfo[] pis        = mi.GetParameters();
			Type returnType            = mi.ReturnType;
			int i                      = 0;
			
			// Parameters are named by position from one: for System.EventHandler, Invoke(object,
			// EventArgs) gives p1 and p2 with a void return.
			foreach( ParameterInfo pi  in pis )
			{
				col.Add( new CodeParameterDeclarationExpression( 
							pi.ParameterType, 
							"p" + ( ++i ) ) );
			}
			
			if( content != null )
				cm.Statements.Add( new CodeSnippetStatement( content ) );
			
			cm.ReturnType = new CodeTypeReference( returnType );
			return cm;
		}
		
		private Type GetType( string type )
		{
			// Type.GetType handles assembly-qualified names. The loop then tries each loaded
			// assembly in turn and keeps the first match, or null if none has the type.
			Type ret    = Type.GetType( type );
			
			if( ret == null )
				foreach( Assembly a in AppDomain.CurrentDomain.GetAssemblies() )
					if( ( ret = a.GetType( type ) ) != null ) break;
			return ret;
		}
		
		public override bool IsValid()
		{
			// Content is not required, and without it the generated method body is empty.
			if( name == null || delegateType == null ) return false;
			else return true;
		}
		
		public string Name
		{
			set { name = value; }
			get { return name; }
		}
		
		public string DelegateType
		{
			set { delegateType = value; }
			get { return delegateType; }
		}
	}
}
