# Builds the native stand-in, the library, its example and tests; `make test` runs the tests under Mono.
RUNNER = $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
TESTDLL = tests/bin/Debug/net48/PRIRETIA.ACE.DEM.Tests.dll

build: stubs/libdemstub.so
	dotnet build tests/PRIRETIA.ACE.DEM.Tests.csproj
	dotnet build example/Example.csproj

stubs/libdemstub.so: stubs/demstub.c
	gcc -shared -fPIC -O2 -Wall -Wno-format-truncation -o $@ $<

test: build
	mono $(RUNNER) $(TESTDLL) -noshadow -parallel none

example: build
	DEM_MACHINE=$(CURDIR)/stubs/sample.machine mono example/bin/Debug/net48/Example.exe

.PHONY: build test example
